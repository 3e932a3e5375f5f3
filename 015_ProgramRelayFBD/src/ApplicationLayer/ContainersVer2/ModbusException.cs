/*
 * Serializable exception that carries a message and an optional inner exception, with no data of
 * its own.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class ModbusException : Exception
    {
        public ModbusException(string message)
            : base(message)
        {
        }

        public ModbusException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor used when the exception is deserialized.
        /// </summary>
        protected ModbusException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
