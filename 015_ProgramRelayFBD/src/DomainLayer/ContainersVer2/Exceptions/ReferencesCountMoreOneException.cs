/*
 * A serializable exception whose public constructors take their message from the
 * ReferencesCountMoreOne resource, so throwers cannot supply their own text.
 */
using System;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда количество ссылок на переменную больше одного.
    /// </summary>
    [Serializable]
    public class ReferencesCountMoreOneException : Exception
    {
        public ReferencesCountMoreOneException()
            : base(Resources.ReferencesCountMoreOne)
        { }


        /// <summary>
        /// Same fixed resource message, with the cause preserved as InnerException.
        /// </summary>
        public ReferencesCountMoreOneException(Exception inner) 
            : base(Resources.ReferencesCountMoreOne, inner)
        { }

        protected ReferencesCountMoreOneException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        { }
    }
}
