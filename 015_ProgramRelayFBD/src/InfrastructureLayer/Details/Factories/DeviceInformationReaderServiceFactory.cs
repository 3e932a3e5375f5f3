/*
 * Picks the service that reads information from the connected device, choosing by the runtime type
 * of the connected description's device family. A null description or an unmatched family gives a
 * not-connected reader. The Jalmenex protocol family gets a protocol reader built from the
 * project. The ContainersVer2 family gets a deploy service, which the local function assembles
 * from a Modbus channel, template and description repositories, and deployment commands that share
 * one temporary bin path.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using Microsoft.Extensions.Options;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories;

internal sealed class DeviceInformationReaderServiceFactory : IDeviceInformationReaderServiceFactory
{
	public IReadDeviceInformationService CreateByConnectedDescription(DeviceDescription connectedDescription, DrawingDocument project, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IDeviceTargetRepository loadedTargetRepo, Device device, IDescriptionItemSerializer descriptionItemSerializer, ITargetPathProvider targetPathProvider)
	{
		IReadDeviceInformationService readDeviceInformationService;
		// The cases are type patterns tried in source order. Default is taken only when neither
		// matches, wherever it is written, and a null description reaches it through the ?.
		// operator.
		switch (connectedDescription?.DeviceFamily)
		{
		case ContainersVer2System:
			readDeviceInformationService = CreateCs2Service();
			break;
		default:
			readDeviceInformationService = new NotConnectedDeviceInformationReaderService();
			break;
		case DeviceFamily:
			readDeviceInformationService = new ReadDeviceInformationByJalmenexProtocolService(project.DeviceDescription, connectedDescription, project, deviceAdjustmentOptionsRepo, loadedTargetRepo, device);
			break;
		}
		return readDeviceInformationService;
		IReadDeviceInformationService CreateCs2Service()
		{
			// The cast throws if the target loaded for this Dev value is not the target of a device
			// packet.
			ContainersVer2DeviceTarget containersDeviceTarget = (ContainersVer2DeviceTarget)loadedTargetRepo.GetByDevValue(connectedDescription.Dev);
			ModbusParameterCommunication parameterCommunication = new ModbusParameterCommunication(device);
			// Templates are resolved under the temporary bin path, the same path handed to the
			// deployment command factory below.
			ContainerTemplateRepository repository = new ContainerTemplateRepository(new DescriptionItemFileRepository(descriptionItemSerializer), descriptionItemSerializer, Options.Create(new ContainerTemplateRepositorySettings
			{
				BaseBinDevicePath = JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath
			}));
			DeviceDescriptionRepository deviceDescriptionRepository = new DeviceDescriptionRepository(connectedDescription, deviceAdjustmentOptionsRepo);
			ReadDeviceInformationService readDeviceInformationService = new ReadDeviceInformationService(containersDeviceTarget, parameterCommunication, repository, deviceDescriptionRepository);
			DeploymentTargetCommandFactory deploymentTargetCommandFactory = new DeploymentTargetCommandFactory(JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath);
			// The deploy service gets the description taken from the loaded target, not the
			// connected description, and its deploy and clean-up commands come from one factory.
			return new ConnectedDeviceDeployService(readDeviceInformationService, containersDeviceTarget.GetDeviceDescription(), repository, targetPathProvider, deploymentTargetCommandFactory.CreateDeployCommand(), deploymentTargetCommandFactory.CreateCleanUpDeploymentCommand());
		}
	}
}
