/*
 * Exception type for online-debugging failures with the usual constructor set; the parameterless
 * constructor takes its message from the project's localized resources.
 */
using System;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    [Serializable]
    public class OnlineDebuggingException : Exception
    {
        public OnlineDebuggingException()
            : base(Resources.OnlineDebugException)
        {
        }

        public OnlineDebuggingException(string message)
            : base(message)
        {
        }

        public OnlineDebuggingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, which the Serializable attribute
        /// requires.
        /// </summary>
        protected OnlineDebuggingException(
            SerializationInfo info,
            StreamingContext context
        ) : base(info, context)
        {
        }
    }
}
