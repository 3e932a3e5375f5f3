/*
 * Exception type for a missing function block, with or without a message.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ST;

public class FunctionBlockNotFoundException : Exception
{
    public FunctionBlockNotFoundException()
    {
    }

    public FunctionBlockNotFoundException(string message) : base(message)
    {
    }
}
