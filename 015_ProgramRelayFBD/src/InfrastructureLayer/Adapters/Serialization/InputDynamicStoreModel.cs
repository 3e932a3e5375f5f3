/*
 * Stores an input dynamic element as a nested ElementStoreModel plus its variable index, module
 * name, company, serialized model data, bit mask flag and optional variable type extension. From
 * splits the extension into its name and its value-to-type matches. CreatElementSnapshot joins
 * them back together and rebuilds the nested element first.
 */
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class InputDynamicStoreModel : BaseElementStoreModel
{
	public ElementStoreModel ElementModel { get; init; }
	public int InputVariableIndex { get; init; }
	public string ModuleName { get; init; }
	public string Company { get; init; }
	public string ModelSerializedData { get; init; }
	public string VariableTypeExtensionName { get; init; }
	public VariableTypeExtension.ValueToType[] ValueToTypes { get; init; }
	/// <summary>
	/// Nullable, so "not set" is kept apart from false.
	/// </summary>
	public bool? UsedBitMask { get; init; }
	public override int Discriminator => 2;

	internal static InputDynamicStoreModel From(InputDynamicElementSnapshot snapshot) =>
		new() {
			      ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
			      InputVariableIndex = snapshot.InputVariableIndex,
			      ModuleName = snapshot.ModuleName,
			      Company = snapshot.Company,
			      ModelSerializedData = snapshot.ModelSerializedData,
			      UsedBitMask = snapshot.UsedBitMask,
			      VariableTypeExtensionName = snapshot.TypeExtension?.Name,
			      ValueToTypes = snapshot.TypeExtension?.Matches.ToArray()
		      };

	public InputDynamicElementSnapshot CreatElementSnapshot()
	{
		// The extension is rebuilt only when the name is non-empty. Stored matches under an empty
		// or null name are dropped. If a name is present but ValueToTypes is null, ToList throws
		// ArgumentNullException.
		VariableTypeExtension variableTypeExtension = string.IsNullOrEmpty(VariableTypeExtensionName)
			                                              ? null
			                                              : new() {
				                                                      Name = VariableTypeExtensionName,
				                                                      Matches = ValueToTypes.ToList()
			                                                      };

		return new(
			ElementModel.CreateElementSnapshot(), InputVariableIndex, ModuleName, Company, variableTypeExtension,
			UsedBitMask, ModelSerializedData);
	}
}
