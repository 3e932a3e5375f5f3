using DomainTemplates;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// A parameter of a container of a device (the relay itself, an expansion module) bound to a
/// variable of the relay. It is bound to one variable at a time; Guid.Empty means unbound.
/// </summary>
public sealed class VariableReferenceFromContainer : BaseReferenceToVariableDescriptor, IExternalReferenceToVariable
{
	private readonly IGenerateContainerNameService _generateContainerNameService;
	private readonly IGenerateContainerParameterPathService _generateContainerParameterPathService;

	public Guid DeviceInstanceId { get; }

	public Guid BindingVariableUniqueId { get; private set; }

	public ParameterThatLinkedWithVariable Parameter { get; private set; }

	/// <summary>
	/// Size of the type of the parameter, in bytes.
	/// </summary>
	public int ParameterTypeSize { get; }

	public VariableReferenceFromContainer(ParameterThatLinkedWithVariable parameter,
		Guid deviceInstanceId,
		ReferenceAction referenceAction,
		IGenerateContainerNameService generateContainerNameService,
		IGenerateContainerParameterPathService generateContainerParameterPathService,
		int parameterTypeSize)
		: base(ReferenceToDocumentType.ProgrammableRelayVariableBinding, referenceAction)
	{
		if (referenceAction == ReferenceAction.Connect)
		{
			throw new ArgumentException(nameof(referenceAction));
		}

		Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
		DeviceInstanceId = deviceInstanceId;
		ParameterTypeSize = parameterTypeSize;
		_generateContainerNameService = generateContainerNameService;
		_generateContainerParameterPathService = generateContainerParameterPathService;
	}

	public static VariableReferenceFromContainer FromSnapshot(VariableReferenceFromContainerSnapshotVer2 snapshot,
		IGenerateContainerNameService generateContainerNameService,
		IGenerateContainerParameterPathService generateContainerParameterPathService) =>
		new(ParameterThatLinkedWithVariable.FromSnapshot(snapshot.ParameterSnapshot),
			snapshot.DeviceInstanceId,
			snapshot.ReferenceAction,
			generateContainerNameService,
			generateContainerParameterPathService,
			snapshot.ParameterTypeSize);

	public VariableReferenceFromContainerSnapshotVer2 CreateSnapshotVer2() =>
		new(DeviceInstanceId, BindingVariableUniqueId, ParameterTypeSize, ReferenceAction, Parameter.CreateSnapshot());

	public object GetSnapshot() => CreateSnapshotVer2();

	public void ChangeParameterName(string name) => Parameter = Parameter.ChangeParameterName(name);

	/// <summary>
	/// The handlers of VariableReferenceWasReseted drop the reference from its variable.
	/// </summary>
	public override void ClearReference() => DomainEvents.Raise(new VariableReferenceWasReseted(this));

	/// <summary>
	/// The path of the parameter in the instance of the container, with the slot of the device
	/// where it has one.
	/// </summary>
	public override string GetPath() =>
		_generateContainerParameterPathService.GetInstancePath(DeviceInstanceId, Parameter.GetFullPath());

	public override bool EqualsTarget(object target) =>
		target is ParameterThatLinkedWithVariable parameter && Equals(Parameter, parameter);

	public override void OnAddedToVariable(Guid variableUniqueId)
	{
		if (BindingVariableUniqueId != Guid.Empty)
		{
			throw new InvalidOperationException();
		}

		BindingVariableUniqueId = variableUniqueId;
	}

	public override void OnRemovedFromVariable(Guid variableUniqueId)
	{
		if (BindingVariableUniqueId != variableUniqueId)
		{
			throw new InvalidOperationException();
		}

		BindingVariableUniqueId = Guid.Empty;
	}

	/// <summary>
	/// The node of the parameter in the template of the container, in the instance of the
	/// container of the device.
	/// </summary>
	public LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository)
	{
		var containerDescriptor = containerRepository.LoadContainerByName(Parameter.ContainerName);
		var parameterIndex = findNodeIndexService.FindByParameterId(Parameter.ParameterUniqueId.ToString(), containerDescriptor);

		return LinkPoint.Create(_generateContainerNameService.GenerateByDeviceInstanceUId(DeviceInstanceId, Parameter.ContainerName), parameterIndex);
	}
}
