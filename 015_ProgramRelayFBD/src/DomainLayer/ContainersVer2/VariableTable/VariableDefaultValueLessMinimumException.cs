/*
 * An exception for a variable default value below the minimum. It offers the usual constructors:
 * empty, message, message with an inner exception, and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.VariableTable
{
    [Serializable]
    public class VariableDefaultValueLessMinimumException : Exception
    {

        public VariableDefaultValueLessMinimumException()
        {
        }

        public VariableDefaultValueLessMinimumException(string message) : base(message)
        {
        }

        public VariableDefaultValueLessMinimumException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; this goes with the Serializable attribute
        /// on the class.
        /// </summary>
        protected VariableDefaultValueLessMinimumException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }
}
