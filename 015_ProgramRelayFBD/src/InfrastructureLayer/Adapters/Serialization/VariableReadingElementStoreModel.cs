/*
 * Stores a variable-reading element as a nested ElementStoreModel plus the variable id, the ids of
 * connected elements and its own version number. From and CreateElementSnapshot pass these through
 * unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class VariableReadingElementStoreModel : BaseElementStoreModel
{
	public ElementStoreModel ElementModel { get; init; }
	public Guid VariableInfoUId { get; init; }
	public Guid[] ConnectedElements { get; init; }
	/// <summary>
	/// Kept apart from the nested element model's Version; this is the snapshot's own uint version.
	/// </summary>
	public uint Version { get; init; }
	public override int Discriminator => 1;

	internal static VariableReadingElementStoreModel From(ElementVariableSnapshot snapshot) =>
		new() {
			      ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot), VariableInfoUId = snapshot.VariableInfoUId,
			      ConnectedElements = snapshot.ConnectedElements, Version = snapshot.Version
		      };

	public ElementVariableSnapshot CreateElementSnapshot() =>
		new(ElementModel.CreateElementSnapshot(), VariableInfoUId, ConnectedElements, Version);
}
