using System;

namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Progress of a long operation that is shown with a title and a maximum.
    /// </summary>
    public interface IProgressHost<T> : IProgress<T>
    {
        /// <summary>
        /// The last value reported.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Starts a new stage of the operation from zero.
        /// </summary>
        void Reset(string title, int maximum);
    }
}
