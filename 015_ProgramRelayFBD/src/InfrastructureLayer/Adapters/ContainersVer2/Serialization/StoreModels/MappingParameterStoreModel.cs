/*
 * Stored form of a mapping parameter snapshot, keeping its enums as ints and its min/max limits as
 * untyped objects. Reading back turns the ints into enums with Enum.ToObject. A limit that is
 * present is converted to the parameter's variable type through VariableValueConverter.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class MappingParameterStoreModel
{
	public Guid UniqueId { get; init; }

	public string Name { get; init; } = null!;

	/// <summary>
	/// Typed as object because the type of a limit depends on VariableType. After reading it may
	/// not yet hold that type, which is why CreateMappingParameterSnapshot converts it.
	/// </summary>
	public object? MinValue { get; init; }

	public object? MaxValue { get; init; }

	public bool IsVisible { get; init; }

	public bool IsEditable { get; init; }

	public bool IsArchivable { get; init; }

	public int MappingType { get; init; }

	public int VariableType { get; init; }

	public Guid VariableInfoUniqueId { get; init; }

	public string? Path { get; init; }

	public List<string>? EnumValues { get; init; }

	internal static MappingParameterStoreModel From(MappingParameterSnapshot snapshot) =>
		new()
		{
			UniqueId = snapshot.EntityUniqueId,
			Name = snapshot.Name,
			VariableType = (int)snapshot.VariableType,
			EnumValues = snapshot.EnumValues,
			IsArchivable = snapshot.IsArchivable,
			IsEditable = snapshot.IsEditable,
			IsVisible = snapshot.IsVisible,
			MappingType = (int)snapshot.MappingType,
			MaxValue = snapshot.MaxValue,
			MinValue = snapshot.MinValue,
			Path = snapshot.Path,
			VariableInfoUniqueId = snapshot.VariableInfoUniqueId
		};

	public MappingParameterSnapshot CreateMappingParameterSnapshot()
	{
		// Enum.ToObject accepts any int, so a stored number with no named VariableType member
		// gives an unnamed enum value instead of an error.
		var variableType = (VariableType)Enum.ToObject(typeof(VariableType), VariableType);

		return new MappingParameterSnapshot
		{
			Name = Name,
			VariableType = variableType,
			EntityUniqueId = UniqueId,
			EnumValues = EnumValues,
			IsArchivable = IsArchivable,
			IsEditable = IsEditable,
			IsVisible = IsVisible,
			MappingType = (Jalmenex.DeviceContainersVer2.ValueObjects.MappingTypeEnum)Enum.ToObject(typeof(Jalmenex.DeviceContainersVer2.ValueObjects.MappingTypeEnum), MappingType),
			MaxValue = MaxValue == null ? null : VariableValueConverter.Instance.ConvertTo(MaxValue, variableType),
			MinValue = MinValue == null ? null : VariableValueConverter.Instance.ConvertTo(MinValue, variableType),
			Path = Path,
			VariableInfoUniqueId = VariableInfoUniqueId
		};
	}
}
