/*
 * Serializable exception with the standard parameterless, message and message-with-inner
 * constructors, plus the protected constructor that rebuilds it from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    [Serializable]
    public class ToggleBitException : Exception
    {
        public ToggleBitException()
        {
        }

        public ToggleBitException(string message) : base(message)
        {
        }

        public ToggleBitException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ToggleBitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
