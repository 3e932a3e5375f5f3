using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда адреса переменных пересекаются.
    /// </summary>
    /// <remarks>
    /// Пересечение адресов не является критичной ошибкой, поскольку применение адресов происходит в
    /// специально выделенном месте применения адресов.
    /// </remarks>
    [Serializable]
    public class VariableAddressesIntersectedException : Exception
    {
        public VariableAddressesIntersectedException()
        { }

        /// <summary>
        /// Only this constructor fills IntersectedVariableGuids; every other one leaves it null.
        /// </summary>
        public VariableAddressesIntersectedException(string message, Guid[] intersectedVariableGuids) 
            : base(message)
        {
            IntersectedVariableGuids = intersectedVariableGuids;
        }

        public VariableAddressesIntersectedException(string message, Exception inner) 
            : base(message, inner)
        { }

        /// <summary>
        /// The serialization constructor does not restore IntersectedVariableGuids, so it is null
        /// after deserialization.
        /// </summary>
        protected VariableAddressesIntersectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #region Public Properties

        public Guid[] IntersectedVariableGuids { get; }

        #endregion
    }
}
