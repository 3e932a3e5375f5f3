/*
 * A serializable exception with no fields of its own. Its empty, message, message-with-inner and
 * protected serialization constructors forward directly to System.Exception, so any details must
 * go into the message text or the wrapped inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда удалённая переменная ссылается более чем одним переменным входом или выходом
    /// </summary>
    [Serializable]
    public class RemoteVariableLinkWithMoreOneInputOrOutputException : Exception
    {
        public RemoteVariableLinkWithMoreOneInputOrOutputException()
        { }

        public RemoteVariableLinkWithMoreOneInputOrOutputException(string message)
            : base(message)
        { }

        public RemoteVariableLinkWithMoreOneInputOrOutputException(string message, Exception inner)
            : base(message, inner)
        { }

        protected RemoteVariableLinkWithMoreOneInputOrOutputException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
