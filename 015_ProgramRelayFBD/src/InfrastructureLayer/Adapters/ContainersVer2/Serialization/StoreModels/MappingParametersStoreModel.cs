/*
 * Project setting with discriminator 3 that wraps every mapping parameter. From stores one
 * snapshot per domain parameter, and CreateMappingParameterModel rebuilds the domain
 * MappingParameterStoreModel. The domain type is named with its namespace because it shares a name
 * with the store class in this namespace.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class MappingParametersStoreModel : BaseProjectSettingStoreModel
{
	public MappingParameterStoreModel[] ParameterModels { get; init; } = null!;

	public override int Discriminator => 3;

	internal static MappingParametersStoreModel From(DomainLayer.ContainersVer2.Model.MappingParameterStoreModel model) =>
		new()
		{
			ParameterModels = model.GetSnapshots().Select(MappingParameterStoreModel.From).ToArray()
		};

	public DomainLayer.ContainersVer2.Model.MappingParameterStoreModel CreateMappingParameterModel() =>
		new(ParameterModels.Select(item => item.CreateMappingParameterSnapshot()));
}
