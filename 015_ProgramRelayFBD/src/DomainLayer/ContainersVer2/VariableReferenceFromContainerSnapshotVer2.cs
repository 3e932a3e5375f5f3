/*
 * Carries a container reference's saved state: the device instance id, the bound variable id, the
 * parameter type size, the reference action and the parameter's snapshot.
 * VariableReferenceFromContainer.CreateSnapshotVer2 fills it and FromSnapshot reads it.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public sealed class VariableReferenceFromContainerSnapshotVer2
{
	public Guid DeviceInstanceId { get; }

	public Guid BindingVariableUniqueId { get; }

	public int ParameterTypeSize { get; }

	public ReferenceAction ReferenceAction { get; }

	public ParameterThatLinkedWithVariableSnapshot ParameterSnapshot { get; }

	/// <summary>
	/// Stores the values as given, without checks.
	/// </summary>
	public VariableReferenceFromContainerSnapshotVer2(Guid deviceInstanceId, Guid bindingVariableUniqueId, int parameterTypeSize,
		ReferenceAction referenceAction, ParameterThatLinkedWithVariableSnapshot parameterSnapshot)
	{
		DeviceInstanceId = deviceInstanceId;
		BindingVariableUniqueId = bindingVariableUniqueId;
		ParameterTypeSize = parameterTypeSize;
		ReferenceAction = referenceAction;
		ParameterSnapshot = parameterSnapshot;
	}
}
