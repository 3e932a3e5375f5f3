/*
 * Command that wraps an action and a guard. Both are required, and the guard is checked again just
 * before the action runs.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Entities.Commands;

internal sealed class ActionCommandEx : ICommand
{
    private readonly Action _action;
    private readonly Func<bool> _canAction;

    public ActionCommandEx(Action action, Func<bool> canAction)
    {
        if (action == null)
            throw new ArgumentNullException(nameof(action));
        if (canAction == null)
            throw new ArgumentNullException(nameof(canAction));
        _action = action;
        _canAction = canAction;
    }

    public bool CanExecute()
    {
        return _canAction.Invoke();
    }

    public void Execute()
    {
        // Re-checks the guard here, so calling Execute directly cannot bypass it.
        if (_canAction.Invoke())
            _action.Invoke();
    }
}
