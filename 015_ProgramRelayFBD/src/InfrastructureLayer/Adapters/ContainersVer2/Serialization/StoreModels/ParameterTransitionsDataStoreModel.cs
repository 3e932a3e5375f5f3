/*
 * Root of the parameter transitions JSON: a version string plus the groups of container changes.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class ParameterTransitionsDataStoreModel
{
	public string Version { get; init; } = null!;

	public List<ParametersFromContainersMatchingStoreModel> ContainersChanges { get; init; } = null!;
}
