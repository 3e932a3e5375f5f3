/*
 * Exception type for a missing function, with or without a message.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ST;

public class FunctionNotFoundException : Exception
{
    public FunctionNotFoundException()
    {
    }

    public FunctionNotFoundException(string message) : base(message)
    {
    }
}
