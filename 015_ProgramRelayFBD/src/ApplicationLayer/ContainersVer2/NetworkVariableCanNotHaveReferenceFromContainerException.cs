/*
 * Serializable exception that carries a message and an optional inner exception; it adds no fields
 * or behaviour of its own.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class NetworkVariableCanNotHaveReferenceFromContainerException : Exception
    {
        public NetworkVariableCanNotHaveReferenceFromContainerException(string message)
            : base(message)
        {
        }

        public NetworkVariableCanNotHaveReferenceFromContainerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Protected serialization constructor that rebuilds the message and inner exception from
        /// SerializationInfo on deserialization.
        /// </summary>
        protected NetworkVariableCanNotHaveReferenceFromContainerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
