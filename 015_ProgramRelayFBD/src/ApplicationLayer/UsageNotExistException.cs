/*
 * Exception signalling that a looked-for usage does not exist, with the usual constructors plus
 * the protected one that rebuilds it from serialized data.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer;

[Serializable]
public class UsageNotExistException : Exception
{
    public UsageNotExistException()
    {
    }

    public UsageNotExistException(string message) : base(message)
    {
    }

    public UsageNotExistException(string message, Exception inner) : base(message, inner)
    {
    }

    protected UsageNotExistException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}
