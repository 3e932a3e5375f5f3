using System;

namespace Jalmenex.Compiling
{
    /// <summary>
    /// Where an element that is being built leaves the work that must be done after the build, such
    /// as changes of the view.
    /// </summary>
    public interface ISynchronizationContext
    {
        void Post(Action action);
    }
}
