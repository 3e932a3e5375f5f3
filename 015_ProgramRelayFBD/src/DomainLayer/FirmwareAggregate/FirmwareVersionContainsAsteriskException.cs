/*
 * Serializable exception type with the usual constructor set: no arguments, a message, a message
 * with an inner exception, and the protected constructor that restores it from serialized data.
 */
namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class FirmwareVersionContainsAsteriskException : Exception
    {
        public FirmwareVersionContainsAsteriskException()
        {
        }

        public FirmwareVersionContainsAsteriskException(string message)
            : base(message)
        {
        }

        public FirmwareVersionContainsAsteriskException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected FirmwareVersionContainsAsteriskException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
