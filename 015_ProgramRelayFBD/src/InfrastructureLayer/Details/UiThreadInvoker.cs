/*
 * Runs delegates on the thread that owns a WinForms control, executing directly when already on
 * that thread and otherwise marshalling the call through Control.Invoke.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class UiThreadInvoker : IUiThreadInvoker
    {
        private readonly Control _control;

        public UiThreadInvoker(Control control)
        {
            _control = control ?? throw new ArgumentNullException(nameof(control));
        }

        public void Invoke(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            // Wraps the action as a function returning null so both overloads share the same
            // checks and marshalling.
            Invoke(() => { action(); return (object?)null; });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));
            if (_control.IsDisposed) throw new InvalidOperationException("UI thread is not available");
            if (!_control.IsHandleCreated) throw new InvalidOperationException("UI thread is not initialized");
            if (!_control.InvokeRequired) return func();

            var result = default(T);
            Exception? exception = null;

            // Exceptions are caught inside the marshalled delegate and rethrown on the caller with
            // ExceptionDispatchInfo, which keeps the original stack trace.
            _control.Invoke((MethodInvoker)(() =>
            {
                try { result = func(); }
                catch (Exception e) { exception = e; }
            }));

            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            return result!;
        }
    }
}
