/*
 * Flat stored copy of a container input/output parameter description, with the limits and the
 * default kept as strings. From copies each field one to one. Only the domain-to-store direction
 * exists here.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class InputOutputParameterStoreModel
{
	public string MaxValue { get; init; } = null!;

	public string MinValue { get; init; } = null!;

	/// <summary>
	/// An integer id, unlike the Guid ids used by the other store models here.
	/// </summary>
	public int UniqueId { get; init; }

	public string DefaultValue { get; init; } = null!;

	public string ContainerName { get; init; } = null!;

	public string PropertyName { get; init; } = null!;

	public string Name { get; init; } = null!;

	internal static InputOutputParameterStoreModel From(ContainerInputOutputParameterDescription model) =>
		new()
		{
			Name = model.Name,
			ContainerName = model.ContainerName,
			DefaultValue = model.DefaultValue,
			UniqueId = model.UniqueId,
			MinValue = model.MinValue,
			MaxValue = model.MaxValue,
			PropertyName = model.PropertyName
		};
}
