/*
 * An exception type with the usual four constructors, the last of which rebuilds an instance from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Thrown when the device does not answer.
    /// </summary>
    [Serializable]
    public class DeviceOfflineException : Exception
    {
        public DeviceOfflineException()
        {
        }

        public DeviceOfflineException(string message) : base(message)
        {
        }

        public DeviceOfflineException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when a serialized instance is read back, so the exception can pass across
        /// serialization boundaries.
        /// </summary>
        protected DeviceOfflineException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
