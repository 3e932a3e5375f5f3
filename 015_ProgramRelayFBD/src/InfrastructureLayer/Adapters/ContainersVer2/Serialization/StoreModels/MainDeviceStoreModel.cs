/*
 * Stored form of a device model snapshot, with discriminator 1. It holds a unique id, slave-mode
 * variables and device differences, and converts in both directions.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class MainDeviceStoreModel : BaseProjectSettingStoreModel
{
	public Guid UniqueId { get; init; }

	public SlaveModeVariableStoreModel[] VariableModels { get; init; } = null!;

	public BaseDeviceDifferencesStoreModel[] Differences { get; init; }

	public override int Discriminator => 1;

	internal static MainDeviceStoreModel From(DeviceModelSnapshot snapshot) =>
		new()
		{
			UniqueId = snapshot.UniqueId,
			VariableModels = snapshot.VariableSnapshots.Select(SlaveModeVariableStoreModel.From).ToArray(),
			Differences = snapshot.Differences.Where(item => item is not DomainLayer.ContainersVer2.DeviceSettings.RollingBackContainerModel).Select(DeviceDifferencesTranslator.To).ToArray()
		};

	public DeviceModelSnapshot CreateDeviceSnapshot() =>
		new(UniqueId, VariableModels.Select(item => item.CreateVariableSnapshot()), Differences.Select(DeviceDifferencesTranslator.From));
}
