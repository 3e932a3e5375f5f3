/*
 * Get-only record of a reference action between a remote variable model and a binding variable,
 * both identified by Guid. Only the declaring assembly can construct it.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

public sealed class VariableAsCommandReferenceFromVariableSnapshot
{
	public Guid RemoteVariableModelUId { get; }

	public Guid BindingVariableUId { get; }

	public ReferenceAction Action { get; }

	internal VariableAsCommandReferenceFromVariableSnapshot(Guid remoteVariableModelUId, Guid bindingVariableUId, ReferenceAction referenceAction)
	{
		RemoteVariableModelUId = remoteVariableModelUId;
		BindingVariableUId = bindingVariableUId;
		Action = referenceAction;
	}
}
