/*
 * Stored form of a device extension, mapped to and from DeviceExtensionModelSnapshot. The id,
 * name, hardware, slot and input/output ids are copied directly. Container differences go through
 * DeviceDifferencesTranslator in each direction.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class DeviceExtensionStoreModel : BaseProjectSettingStoreModel
{
	public Guid UniqueId { get; init; }

	public string Name { get; init; } = null!;

	public string HardwareDev { get; init; } = null!;

	public uint SlotNumber { get; init; }

	public Guid[] InputIdentificators { get; init; } = null!;

	public Guid[] OutputIdentificators { get; init; } = null!;

	public BaseDeviceDifferencesStoreModel[] ContainerDifferences { get; init; } = null!;

	/// <summary>
	/// Fixed at 9, which sets this type apart from the other project-setting store models here,
	/// which use 1 and 3.
	/// </summary>
	public override int Discriminator => 9;

	internal static DeviceExtensionStoreModel From(DeviceExtensionModelSnapshot snapshot) =>
		new()
		{
			UniqueId = snapshot.UniqueId,
			HardwareDev = snapshot.HardwareDev,
			Name = snapshot.Name,
			SlotNumber = snapshot.SlotNumber,
			InputIdentificators = snapshot.InputIdentificators.ToArray(),
			OutputIdentificators = snapshot.OutputIdentificators.ToArray(),
			ContainerDifferences = snapshot.ContainerDifferences.Where(item => item is not DomainLayer.ContainersVer2.DeviceSettings.RollingBackContainerModel).Select(DeviceDifferencesTranslator.To).ToArray()
		};

	/// <summary>
	/// The identifier arrays are passed on as they are. The differences are passed as a deferred
	/// Select, so DeviceDifferencesTranslator.From runs only when the snapshot enumerates them.
	/// </summary>
	public DeviceExtensionModelSnapshot CreateDeviceExtensionModelSnapshot() =>
		new(UniqueId, Name, HardwareDev, SlotNumber, InputIdentificators, OutputIdentificators, ContainerDifferences.Select(DeviceDifferencesTranslator.From));
}
