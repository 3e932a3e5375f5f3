/*
 * Stores an output dynamic element as a nested ElementStoreModel plus its variable index, module
 * name, company, serialized model data, bit mask flag and execution order. From and
 * CreateElementSnapshot carry each value across unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class OutputDynamicStoreModel : BaseElementStoreModel
{
	public ElementStoreModel ElementModel { get; init; }
	public int OutputVariableIndex { get; init; }
	public string ModuleName { get; init; }
	public string Company { get; init; }
	public string ModelSerializedData { get; init; }
	public bool? UsedBitMask { get; init; }
	/// <summary>
	/// Carried through to the snapshot without any check or renumbering.
	/// </summary>
	public int OrderExecution { get; init; }
	public override int Discriminator => 3;

	internal static OutputDynamicStoreModel From(OutputDynamicElementSnapshot snapshot) =>
		new() {
			      ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
			      OutputVariableIndex = snapshot.OutputVariableIndex,
			      ModuleName = snapshot.ModuleName,
			      Company = snapshot.Company,
			      ModelSerializedData = snapshot.ModelSerializedData,
			      UsedBitMask = snapshot.UsedBitMask,
			      OrderExecution = snapshot.OrderExecution
		      };

	/// <summary>
	/// The nested element is rebuilt first, and its snapshot becomes the first argument.
	/// </summary>
	public OutputDynamicElementSnapshot CreateElementSnapshot() =>
		new(ElementModel.CreateElementSnapshot(), OutputVariableIndex, ModuleName, Company, UsedBitMask, OrderExecution,
		    ModelSerializedData);
}
