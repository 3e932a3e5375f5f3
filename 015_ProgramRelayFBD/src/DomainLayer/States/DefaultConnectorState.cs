/*
 * Shared, stateless connector state that sets the highlight stroke style when a connector is
 * selected and passes null as the stroke style on deselect. A single instance is exposed, and
 * Clone returns that same instance rather than a copy.
 */
using System;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.States;

internal sealed class DefaultConnectorState : IConnectorState, ICloneable
{
    private static readonly IConnectorState _instance = new DefaultConnectorState();

    public static IConnectorState Instance => _instance;

    private DefaultConnectorState()
    {
    }

    public void HandleSelect(NStyleableElement connector)
    {
        NStyle.SetStrokeStyle(connector, NativeMethods.StyleHighlight);
    }

    public void HandleDeselect(NStyleableElement connector)
    {
        NStyle.SetStrokeStyle(connector, null);
    }

    public object Clone()
    {
        return _instance;
    }
}
