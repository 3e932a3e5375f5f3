/*
 * Exception type with the usual parameterless, message and inner-exception constructors; the
 * Serializable attribute together with the protected SerializationInfo constructor lets runtime
 * serialization rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public class MasterRequestCountException : Exception
    {
        public MasterRequestCountException()
        {
        }

        public MasterRequestCountException(string message)
            : base(message)
        {
        }

        public MasterRequestCountException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected MasterRequestCountException(SerializationInfo info,
                                              StreamingContext context) : base(info, context)
        {
        }
    }
}
