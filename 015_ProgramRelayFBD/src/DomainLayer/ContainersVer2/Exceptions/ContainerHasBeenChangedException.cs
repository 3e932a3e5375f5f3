/*
 * A serializable exception with empty, message, message-with-inner and protected serialization
 * constructors, each forwarding straight to System.Exception. It adds no fields, so serialization
 * carries only the base exception state.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда контейнер изменился (возможно другой контейнер).
    /// </summary>
    [Serializable]
    public class ContainerHasBeenChangedException : Exception
    {
        public ContainerHasBeenChangedException()
        { }

        public ContainerHasBeenChangedException(string message)
            :base(message)
        { }

        public ContainerHasBeenChangedException(string message, Exception inner) 
            : base(message, inner)
        { }

        protected ContainerHasBeenChangedException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        { }
    }
}
