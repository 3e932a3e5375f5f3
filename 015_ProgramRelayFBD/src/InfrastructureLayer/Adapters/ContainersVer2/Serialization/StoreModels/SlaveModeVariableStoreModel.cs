/*
 * Stored form of a slave-mode variable snapshot: register, comment, owner device and data type,
 * with the type kept as an int. CreateVariableSnapshot turns the int back into a VariableType with
 * Enum.ToObject, which also accepts numbers that have no named member.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class SlaveModeVariableStoreModel
{
	public Guid UniqueId { get; init; }

	public string Name { get; init; } = null!;

	public uint Register { get; init; }

	public string Comment { get; init; } = null!;

	public int DataType { get; init; }

	public Guid OwnerDeviceId { get; init; }

	internal static SlaveModeVariableStoreModel From(SlaveModeVariableSnapshot snapshot) =>
		new()
		{
			UniqueId = snapshot.UniqueId,
			Name = snapshot.Name,
			OwnerDeviceId = snapshot.OwnerDeviceId,
			Comment = snapshot.Comment,
			DataType = (int)snapshot.DataType,
			Register = snapshot.Register
		};

	public SlaveModeVariableSnapshot CreateVariableSnapshot() =>
		new(UniqueId, Name, Register, Comment, (Jalmenex.ProgrammableRelay.VariableType)Enum.ToObject(typeof(Jalmenex.ProgrammableRelay.VariableType), DataType), OwnerDeviceId);
}
