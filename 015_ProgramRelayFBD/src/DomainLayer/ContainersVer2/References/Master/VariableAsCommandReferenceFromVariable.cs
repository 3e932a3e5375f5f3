/*
 * Binds a slave device's variable model to a relay variable so that the master writes it as a
 * command. The reference keeps the target and the bound variable's id. It saves them as a snapshot
 * holding only ids, and is rebuilt by loading the variable model from the repository.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

/// <summary>
/// A variable of a slave device whose value the master writes as a command when the bound
/// variable of the relay changes.
/// </summary>
public sealed class VariableAsCommandReferenceFromVariable : BaseReferenceToVariableDescriptor, IExternalReferenceSerializable
{
	private readonly VariableAsCommandTarget _target;

	public Guid BindingVariableUId { get; private set; }

	public Guid VariableModelUId => _target.VariableModelUId;

	public VariableAsCommandReferenceFromVariable(VariableAsCommandTarget target, Guid bindingVariableUId, ReferenceAction referenceAction)
		: base(ReferenceToDocumentType.Device, referenceAction)
	{
		_target = target ?? throw new ArgumentNullException(nameof(target));
		// The binding id can be replaced later by OnAddedToVariable.
		BindingVariableUId = bindingVariableUId;
	}

	public static VariableAsCommandReferenceFromVariable FromSnapshot(VariableAsCommandReferenceFromVariableSnapshot snapshot, IRemoteVariableModelRepository remoteVariableModelRepository)
	{
		// If the repository cannot find the model, the load stops with InvalidOperationException.
		var variableModel = remoteVariableModelRepository.LoadByVariableModelUniqueIdOnly(snapshot.RemoteVariableModelUId)
			?? throw new InvalidOperationException();

		return new VariableAsCommandReferenceFromVariable(new VariableAsCommandTarget(variableModel), snapshot.BindingVariableUId, snapshot.Action);
	}

	public object CreateSnapshot() =>
		new VariableAsCommandReferenceFromVariableSnapshot(_target.VariableModelUId, BindingVariableUId, ReferenceAction);

	/// <summary>
	/// The variable of the device forgets the bound variable.
	/// </summary>
	public override void ClearReference() =>
		DomainEvents.Raise(new VariableAsCommandReferenceFromVariableRemovedEvent(_target.VariableModelUId));

	public override string GetPath() => _target.GetPath();

	/// <summary>
	/// Uses object.Equals, so a match depends on how VariableAsCommandTarget defines equality.
	/// </summary>
	public override bool EqualsTarget(object target) => Equals(_target, target);

	/// <summary>
	/// Overwrites any earlier binding without a check.
	/// </summary>
	public override void OnAddedToVariable(Guid variableUniqueId) => BindingVariableUId = variableUniqueId;
}
