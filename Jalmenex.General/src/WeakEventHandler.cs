using System;
using System.Reflection;

namespace Jalmenex.General
{
    /// <summary>
    /// Event handler that does not keep the target of the method alive: the source of the event
    /// holds only <see cref="Handler"/>, which calls the method while its target lives.
    /// </summary>
    public sealed class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _target;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler<TEventArgs> handler)
        {
            _target = new WeakReference(handler.Target);
            _method = handler.Method;
        }

        public EventHandler<TEventArgs> Handler => Invoke;

        private void Invoke(object sender, TEventArgs e)
        {
            var target = _target.Target;
            if (target != null)
            {
                try
                {
                    _method.Invoke(target, new[] { sender, e });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
