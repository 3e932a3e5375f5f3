/*
 * An exception with empty, message, message-with-inner and protected serialization constructors,
 * all forwarding to System.Exception; it adds no fields or properties.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда переменная имеет ссылки.
    /// </summary>
    public class VariableHasReferencesException : Exception
    {
        public VariableHasReferencesException()
        { }
        
        public VariableHasReferencesException(string message)
            :base(message)
        { }

        public VariableHasReferencesException(string message, Exception inner) 
            : base(message, inner)
        { }

        protected VariableHasReferencesException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        { }
    }
}
