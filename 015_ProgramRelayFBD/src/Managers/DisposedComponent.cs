using System;
using System.ComponentModel;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Связывает действие с уничтожением компонента: оно выполняется один раз, когда компонент
    /// уничтожен.
    /// </summary>
    public static class DisposedComponent
    {
        public static void Register(IComponent component, Action onDisposed)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            if (onDisposed == null)
            {
                throw new ArgumentNullException(nameof(onDisposed));
            }
            component.Disposed += (sender, args) => onDisposed();
        }
    }
}
