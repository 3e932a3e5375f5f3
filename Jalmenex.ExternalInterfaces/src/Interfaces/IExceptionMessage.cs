using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Type converter that tells the error of its last failed conversion.
    /// </summary>
    public interface IExceptionMessage
    {
        Exception Exception { get; }
    }
}
