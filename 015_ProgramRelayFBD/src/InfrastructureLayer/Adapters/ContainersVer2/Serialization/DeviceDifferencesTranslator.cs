/*
 * Converts device-difference objects between their domain form (IModelInfo) and their stored form,
 * in both directions. A container model becomes a ContainerChangesStoreModel built from value
 * snapshots, and is rebuilt from a difference snapshot. A linker store model is passed through
 * unchanged both ways. Any other runtime type throws NotSupportedException carrying that type's
 * full name.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

public sealed class DeviceDifferencesTranslator
{
	internal static BaseDeviceDifferencesStoreModel To(IModelInfo modelInfo) =>
		modelInfo switch
		{
			IContainerModel m => new ContainerChangesStoreModel
			{
				ContainerName = m.ContainerName,
				ValueModels = m.GetValues().Select(item => DescriptionNodeValueStoreModel.From(item.CreateSnapshot())).ToArray()
			},
			DeviceSettings.LinkerStoreModel linkerStoreModel => linkerStoreModel,
			_ => throw new NotSupportedException(modelInfo.GetType().FullName)
		};

	internal static IModelInfo From(BaseDeviceDifferencesStoreModel storeModel) =>
		storeModel switch
		{
			ContainerChangesStoreModel m => ContainerChanges.FromSnapshot(m.CreateDifferenceSnapshot()),
			DeviceSettings.LinkerStoreModel linkerStoreModel => linkerStoreModel,
			_ => throw new NotSupportedException(storeModel.GetType().FullName)
		};
}
