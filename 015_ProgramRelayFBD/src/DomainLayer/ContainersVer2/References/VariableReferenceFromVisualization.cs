using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// An object of a screen of the visualization bound to a variable of the relay.
/// </summary>
public sealed class VariableReferenceFromVisualization : BaseReferenceToVariableDescriptor
{
	private string _path;

	public Guid TargetUniqueId { get; }

	/// <summary>
	/// The container of the visualization that holds the screens.
	/// </summary>
	public string ContainerName { get; }

	public Guid BindingVariableUniqueId { get; private set; }

	public VariableReferenceFromVisualization(Guid uniqueId, string path, string visualizationName, ReferenceAction variableReferenceMode)
		: base(ReferenceToDocumentType.ProgrammableRelayVariableBinding, variableReferenceMode)
	{
		TargetUniqueId = uniqueId;
		_path = path;
		ContainerName = visualizationName;
	}

	public VariableReferenceFromVisualization(Guid variableUniqueId, Guid targetUniqueId, ReferenceAction referenceAction, string path, string visualizationName)
		: this(targetUniqueId, path, visualizationName, referenceAction)
	{
		BindingVariableUniqueId = variableUniqueId;
	}

	public override void ClearReference() =>
		DomainEvents.Raise(new VariableReferenceFromVisualizationRemovedEvent(TargetUniqueId, BindingVariableUniqueId));

	public override string GetPath() => _path;

	/// <summary>
	/// The object was renamed or moved on its screen.
	/// </summary>
	public void SetPath(string path) => _path = path;

	/// <summary>
	/// The object now reads, writes or does both with the variable.
	/// </summary>
	public void ChangeAction(ReferenceAction action) => ReferenceAction = action;

	public override bool EqualsTarget(object target) => target is Guid uniqueId && uniqueId == TargetUniqueId;

	public override void OnAddedToVariable(Guid variableUniqueId) => BindingVariableUniqueId = variableUniqueId;

	public override void OnRemovedFromVariable(Guid variableUniqueId) => BindingVariableUniqueId = Guid.Empty;
}
