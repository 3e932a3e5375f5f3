/*
 * A cloneable connector state that reacts when a connector is selected or deselected.
 */
using System;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.States;

public interface IConnectorState : ICloneable
{
	void HandleSelect(NStyleableElement connector);
	void HandleDeselect(NStyleableElement connector);
}
