/*
 * An exception type with the usual constructor set: empty, message, message with an inner
 * exception, and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.VariableTable
{
    [Serializable]
    public class VariableDefaultValueModeMaximumException : Exception
    {

        public VariableDefaultValueModeMaximumException()
        {
        }

        public VariableDefaultValueModeMaximumException(string message) : base(message)
        {
        }

        public VariableDefaultValueModeMaximumException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; this goes with the Serializable attribute
        /// on the class.
        /// </summary>
        protected VariableDefaultValueModeMaximumException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

    }
}
