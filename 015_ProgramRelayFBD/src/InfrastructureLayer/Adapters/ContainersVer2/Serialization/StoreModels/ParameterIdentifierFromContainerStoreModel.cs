/*
 * Points to one parameter inside one container by integer ids, with an optional default and an
 * optional maximum value.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class ParameterIdentifierFromContainerStoreModel
{
	public int ContainerId { get; init; }

	public int ParameterId { get; init; }

	public int? DefaultValue { get; init; }

	public int? MaxValue { get; init; }
}
