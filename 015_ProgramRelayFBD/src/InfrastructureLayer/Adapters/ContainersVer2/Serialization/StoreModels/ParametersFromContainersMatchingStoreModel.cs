/*
 * One group of container changes, which is the parameter identifiers listed under Change.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class ParametersFromContainersMatchingStoreModel
{
	public List<ParameterIdentifierFromContainerStoreModel> Change { get; init; } = null!;
}
