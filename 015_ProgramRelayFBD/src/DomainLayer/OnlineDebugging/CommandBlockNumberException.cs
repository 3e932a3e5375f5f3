/*
 * Declares a serializable exception with the usual message, inner-exception and serialization
 * constructors, adding no data or behavior beyond Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    [Serializable]
    public class CommandBlockNumberException : Exception
    {
        public CommandBlockNumberException()
        {
        }

        public CommandBlockNumberException(string message)
            : base(message)
        { 
        }

        public CommandBlockNumberException(string message, Exception inner)
            : base(message, inner)
        { 
        }

        /// <summary>
        /// Used by the serialization pattern to rebuild the exception from stored data.
        /// </summary>
        protected CommandBlockNumberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { 
        }
    }
}
