using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Type converter that keeps the error of a failed conversion instead of throwing it.
    /// </summary>
    public interface IExceptionInterceptor
    {
        /// <summary>
        /// The kept error, or null; the error is given only once.
        /// </summary>
        Exception Release();
    }
}
