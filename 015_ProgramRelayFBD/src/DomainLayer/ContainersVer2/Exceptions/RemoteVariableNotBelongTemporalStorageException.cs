/*
 * A serializable exception with no extra state. Its four constructors (empty, message, message
 * with inner exception, and the protected serialization one) forward to System.Exception
 * unchanged, so only the message and the inner exception describe the failure.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда удалённая переменная не принадлежит контейнер временного хранилища
    /// </summary>
    [Serializable]
    public class RemoteVariableNotBelongTemporalStorageException : Exception
    {
        public RemoteVariableNotBelongTemporalStorageException()
        { }

        public RemoteVariableNotBelongTemporalStorageException(string message)
            : base(message)
        { }

        public RemoteVariableNotBelongTemporalStorageException(string message, Exception inner)
            : base(message, inner)
        { }

        protected RemoteVariableNotBelongTemporalStorageException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
