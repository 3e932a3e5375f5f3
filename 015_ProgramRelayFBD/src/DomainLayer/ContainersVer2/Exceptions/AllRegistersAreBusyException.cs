/*
 * An exception with the standard constructors: empty, message, message with inner exception, and
 * the protected SerializationInfo constructor that is used when an instance is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// исключение для случая, когда все регистры устройства заняты.
    /// </summary>
    public class AllRegistersAreBusyException : Exception
    {
        public AllRegistersAreBusyException()
        { }

        public AllRegistersAreBusyException(string message)
            :base(message)
        { }

        public AllRegistersAreBusyException(string message, Exception inner) 
            : base(message, inner)
        { }

        protected AllRegistersAreBusyException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        { }
    }
}
