/*
 * Applies requested enabled and checked states to toolbar commands and command contexts, and lets
 * callers freeze an enabled state so it can veto later updates. A freeze call stores a value per
 * command or context. The update methods combine that value with each incoming state until an
 * unfreeze call removes the entry. Check states are never affected by freezing.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

/// <summary>
/// Update commands state and command context state in toolbar.
/// </summary>
internal sealed class UpdateToolbarService
{
    /// <summary>
    /// Frozen enabled values, keyed by context or command; freezing the same key again overwrites
    /// the earlier value.
    /// </summary>
    private readonly Dictionary<NCommandContext, bool> _freezedCommandContexts;
    private readonly Dictionary<NCommand, bool> _freezedCommands;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateToolbarService" /> class.
    /// </summary>
    public UpdateToolbarService()
    {
        _freezedCommandContexts = new Dictionary<NCommandContext, bool>();
        _freezedCommands = new Dictionary<NCommand, bool>();
    }

    public void FreezeCommandContextState(NCommandContext context, bool enabled)
    {
        _freezedCommandContexts[context] = enabled;
    }

    public void UnfreezeCommandContextState(NCommandContext context)
    {
        _freezedCommandContexts.Remove(context);
    }

    public void FreezeCommandState(NCommand command, bool enabled)
    {
        _freezedCommands[command] = enabled;
    }

    public void UnfreezeCommandState(NCommand command)
    {
        _freezedCommands.Remove(command);
    }

    public void UpdateCommandContextEnabledStates(IEnumerable<(NCommandContext, bool)> commandContextStates)
    {
        foreach ((NCommandContext context, bool enabled) in commandContextStates)
        {
            // A frozen value can only turn the result off: frozen false with requested true gives
            // false, and frozen true passes the requested value through unchanged.
            bool newState = _freezedCommandContexts.TryGetValue(context, out bool result) ? result && enabled : enabled;
            // The setter is called only when the state actually differs, so items that are already
            // correct are not touched.
            if (context.GetEnabled() != newState)
            {
                context.SetEnabled(newState);
            }
        }
    }

    public void UpdateCommandEnabledStates(IEnumerable<(NCommand, bool)> commandStates)
    {
        foreach ((NCommand command, bool enabled) in commandStates)
        {
            bool newState = _freezedCommands.TryGetValue(command, out bool result) ? result && enabled : enabled;
            if (command.Enabled != newState)
            {
                command.Enabled = newState;
            }
        }
    }

    public void UpdateCommandContextCheckStates(IEnumerable<(NCommandContext, bool)> commandContextStates)
    {
        foreach ((NCommandContext context, bool @checked) in commandContextStates)
        {
            // Checked state is copied as given, with no freeze lookup, and is written only when it
            // differs.
            if (context.GetChecked() != @checked)
            {
                context.SetChecked(@checked);
            }
        }
    }

    public void UpdateCommandCheckStates(IEnumerable<(NCommand, bool)> commandStates)
    {
        foreach ((NCommand command, bool @checked) in commandStates)
        {
            if (command.Checked != @checked)
            {
                command.Checked = @checked;
            }
        }
    }
}
