using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// List that shows only the items that pass a filter.
    /// </summary>
    public interface IFilterable<out T>
    {
        /// <summary>
        /// Shows the items that the filter passes; a null filter shows all.
        /// </summary>
        void Filter(Func<T, bool> filter);
    }
}
