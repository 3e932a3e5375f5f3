/*
 * Message-only exception type, marked serializable, with the protected constructor used to restore
 * it from serialized data.
 */
namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class FirmwareNotFoundException : Exception
    {
        public FirmwareNotFoundException(string message)
            : base(message)
        {
        }

        protected FirmwareNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
