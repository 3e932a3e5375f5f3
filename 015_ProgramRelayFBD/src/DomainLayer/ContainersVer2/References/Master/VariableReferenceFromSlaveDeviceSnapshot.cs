/*
 * Get-only record of a reference action between a slave device model and a binding variable, both
 * identified by Guid. Only the declaring assembly can construct it.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

public sealed class VariableReferenceFromSlaveDeviceSnapshot
{
	public Guid SlaveDeviceModelUId { get; }

	public Guid BindingVariableUId { get; }

	public ReferenceAction Action { get; }

	internal VariableReferenceFromSlaveDeviceSnapshot(Guid slaveDeviceModelUId, Guid bindingVariableUId, ReferenceAction referenceAction)
	{
		SlaveDeviceModelUId = slaveDeviceModelUId;
		BindingVariableUId = bindingVariableUId;
		Action = referenceAction;
	}
}
