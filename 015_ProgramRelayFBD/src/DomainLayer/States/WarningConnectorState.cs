/*
 * Shared connector state that applies the warning selection stroke on select and the warning
 * stroke on deselect. One instance is exposed, and Clone returns that same instance.
 */
using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.States;

internal sealed class WarningConnectorState : IConnectorState, ICloneable
{
    private static readonly IConnectorState _instance = new WarningConnectorState();

    public static IConnectorState Instance => _instance;

    private WarningConnectorState()
    {
    }

    public void HandleSelect(NStyleableElement connector)
    {
        NStyle.SetStrokeStyle(connector, NativeMethods.WarningSelectionStrokeStyle);
    }

    public void HandleDeselect(NStyleableElement connector)
    {
        // A clone of the shared warning stroke is assigned, so each deselected connector gets its
        // own stroke object rather than the shared one.
        NStyle.SetStrokeStyle(connector, (NStrokeStyle)(NativeMethods.WarningStrokeStyle.Clone()));
    }

    public object Clone()
    {
        return _instance;
    }
}
