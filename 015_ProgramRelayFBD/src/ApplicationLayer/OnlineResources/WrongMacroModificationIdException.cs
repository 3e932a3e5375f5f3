/*
 * A parameterless exception type with no message or data of its own.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class WrongMacroModificationIdException : Exception
{
    public WrongMacroModificationIdException()
    {
    }
}
