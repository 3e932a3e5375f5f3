/*
 * Element state that wraps another state and forwards refreshes to it. Defreeze hands back the
 * wrapped state, so the state held before freezing can be restored; a null inner state is
 * rejected.
 */
using System;
using ProgramRelayFBD.States;

namespace ProgramRelayFBD.DomainLayer.States;

internal sealed class ElementFreezedState : BaseElementState
{
    private readonly BaseElementState _elementState;

    public ElementFreezedState(BaseElementState elementState)
    {
        _elementState = elementState ?? throw new ArgumentNullException(nameof(elementState));
    }

    public override void RefreshElement(Element element) 
    {
        _elementState.RefreshElement(element);
    }

    internal BaseElementState Defreeze()
    {
        return _elementState;
    }
}
