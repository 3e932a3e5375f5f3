/*
 * Runs an action, or a function that returns a value, on the UI thread.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IUiThreadInvoker
    {
        void Invoke(Action action);
        T Invoke<T>(Func<T> func);
    }
}
