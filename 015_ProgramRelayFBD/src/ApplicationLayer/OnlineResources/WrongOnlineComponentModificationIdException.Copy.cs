/*
 * Exception with no message signalling a modification id mismatch; LoadDeviceComponents catches it
 * separately.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class WrongOnlineComponentModificationIdException : Exception
{
    public WrongOnlineComponentModificationIdException() : base()
    { }
}
