using System;

namespace Jalmenex.ProgrammableRelay.Exceptions
{
    /// <summary>
    /// Thrown when the package of a device lacks a part of its description.
    /// </summary>
    [Serializable]
    public class DeviceDescriptionException : Exception
    {
        public DeviceDescriptionException()
        {
        }

        public DeviceDescriptionException(string message)
            : base(message)
        {
        }
    }
}
