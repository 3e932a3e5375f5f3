/*
 * Exposes an element's variable id as read-only, alongside a variable descriptor that can be set.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

internal interface IElementVariableProperty
{
	Guid VariableUniqueId { get; }
	BaseVariableInfo VariableDescriptor { get; set; }
}
