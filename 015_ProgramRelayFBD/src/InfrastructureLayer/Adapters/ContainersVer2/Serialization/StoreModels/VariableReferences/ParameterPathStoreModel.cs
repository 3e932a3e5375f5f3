/*
 * Stored form of a parameter path snapshot, which finds a parameter by container name, parameter
 * name and a path of catalog names. From and CreateParameterPathSnapshot copy the three strings
 * unchanged in each direction.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public class ParameterPathStoreModel
{
	public string ContainerName { get; init; } = null!;

	public string ParameterName { get; init; } = null!;

	public string PathFromCatalogNames { get; init; } = null!;

	internal static ParameterPathStoreModel From(ParameterPathSnapshot snapshot) =>
		new()
		{
			ContainerName = snapshot.ContainerName,
			ParameterName = snapshot.ParameterName,
			PathFromCatalogNames = snapshot.PathFromCatalogNames
		};

	public ParameterPathSnapshot CreateParameterPathSnapshot() =>
		new(ContainerName, ParameterName, PathFromCatalogNames);
}
