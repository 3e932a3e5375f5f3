/*
 * Exception for a missing key file, with the standard constructors, including the serialization
 * constructor that rebuilds a [Serializable] exception from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class KeyFileNotFoundException : Exception
    {
        public KeyFileNotFoundException()
        { }

        public KeyFileNotFoundException(string message)
            : base(message)
        { }

        public KeyFileNotFoundException(string message, Exception inner)
            : base(message, inner)
        { }

        protected KeyFileNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
