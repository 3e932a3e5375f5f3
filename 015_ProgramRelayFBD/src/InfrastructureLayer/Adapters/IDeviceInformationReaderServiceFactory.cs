/*
 * Creates the service that reads device information, choosing it by the connected device
 * description.
 */
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface IDeviceInformationReaderServiceFactory
{
    /// <summary>
    /// Receives everything the service needs: the project document, the settings and target
    /// repositories, the device, a description-item serializer, and a target path provider.
    /// </summary>
    IReadDeviceInformationService CreateByConnectedDescription(
        DeviceDescription connectedDescription,
        DrawingDocument project,
        IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
        IDeviceTargetRepository loadedTargetRepo,
        Device device,
        IDescriptionItemSerializer descriptionItemSerializer,
        ITargetPathProvider targetPathProvider);
}
