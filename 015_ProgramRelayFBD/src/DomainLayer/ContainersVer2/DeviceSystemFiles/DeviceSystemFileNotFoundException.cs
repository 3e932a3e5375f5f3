/*
 * An exception with no data of its own; its constructors pass an optional message and inner
 * exception straight to System.Exception.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles
{
    public class DeviceSystemFileNotFoundException : Exception
    {
        public DeviceSystemFileNotFoundException()
        { }

        public DeviceSystemFileNotFoundException(string message)
            : base(message)
        { }

        public DeviceSystemFileNotFoundException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
