using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Thrown when an object does not implement the interface T that it is needed as.
    /// </summary>
    [Serializable]
    public class NotImplementInterfaceException<T> : Exception
    {
        public NotImplementInterfaceException() : base($"The object does not implement {typeof(T).FullName}.")
        {
        }
    }
}
