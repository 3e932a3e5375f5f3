using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

/// <summary>
/// A slave device of the master that keeps its state in a variable of the relay, or is polled
/// while a variable of the relay allows it.
/// </summary>
public sealed class VariableReferenceFromSlaveDevice : BaseReferenceToVariableDescriptor, IExternalReferenceSerializable
{
	private readonly RemoteSlaveDeviceModel _slaveDevice;

	public Guid BindingVariableUId { get; private set; }

	public Guid SlaveDeviceModelUId => _slaveDevice.UniqueId;

	public VariableReferenceFromSlaveDevice(RemoteSlaveDeviceModel slaveDevice, Guid bindingVariableUId, ReferenceAction referenceAction)
		: base(ReferenceToDocumentType.Device, referenceAction)
	{
		_slaveDevice = slaveDevice ?? throw new ArgumentNullException(nameof(slaveDevice));
		BindingVariableUId = bindingVariableUId;
	}

	public static VariableReferenceFromSlaveDevice FromSnapshot(VariableReferenceFromSlaveDeviceSnapshot snapshot, IRemoteSlaveDeviceRepository remoteSlaveDeviceRepository)
	{
		var slaveDevice = remoteSlaveDeviceRepository.GetByUniqueId(snapshot.SlaveDeviceModelUId)
			?? throw new InvalidOperationException();

		return new VariableReferenceFromSlaveDevice(slaveDevice, snapshot.BindingVariableUId, snapshot.Action);
	}

	/// <summary>
	/// True when the variable allows the polling of the device, false when it takes its state.
	/// </summary>
	public bool IsReferenceToPollParameter() => _slaveDevice.PollVariableUId == BindingVariableUId;

	public object CreateSnapshot() =>
		new VariableReferenceFromSlaveDeviceSnapshot(_slaveDevice.UniqueId, BindingVariableUId, ReferenceAction);

	public override void ClearReference() =>
		DomainEvents.Raise(new VariableReferenceFromSlaveDeviceRemovedEvent(_slaveDevice.UniqueId, BindingVariableUId));

	public override string GetPath() => _slaveDevice.Name;

	public override bool EqualsTarget(object target) => ReferenceEquals(_slaveDevice, target) || Equals(new SlaveDeviceTarget(_slaveDevice), target);

	public override void OnAddedToVariable(Guid variableUniqueId) => BindingVariableUId = variableUniqueId;
}
