/*
 * Stores a variable-writing element as a nested ElementStoreModel plus the variable id, store
 * mode, tolerance and version. The using alias binds the StoreMode type to
 * ProgramRelayFBD.StoreMode, so the property of the same name has an unambiguous type.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

using StoreMode = ProgramRelayFBD.StoreMode;

public class VariableWritingElementStoreModel : BaseElementStoreModel
{
	public ElementStoreModel ElementModel { get; init; }
	public Guid VariableInfoUId { get; init; }
	public StoreMode StoreMode { get; init; }
	/// <summary>
	/// Copied between snapshot and store model with no range check.
	/// </summary>
	public float Tolerance { get; init; }
	public uint Version { get; init; }
	public override int Discriminator => 7;

	internal static VariableWritingElementStoreModel From(ElementVarStoreSnapshot snapshot) =>
		new() {
			      ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot), VariableInfoUId = snapshot.VariableInfoUId,
			      StoreMode = snapshot.StoreMode, Tolerance = snapshot.Tolerance, Version = snapshot.Version
		      };

	/// <summary>
	/// The nested element is rebuilt first, then the other values are passed through as stored.
	/// </summary>
	public ElementVarStoreSnapshot CreateElementSnapshot() =>
		new(ElementModel.CreateElementSnapshot(), VariableInfoUId, StoreMode, Tolerance, Version);
}
