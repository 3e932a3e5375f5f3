/*
 * Deploys a device target by extracting its resources and running injected commands. Deploy
 * extracts all resources into the device bin folder, runs the deploy-utils command, and then
 * extracts the firmware files through DeployFirmware. CleanupDeployment runs only the cleanup
 * command and extracts nothing.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public sealed class ContainersDeviceTarget : BaseDeviceTarget, IDeviceTarget
{
    private readonly IExtractDeviceResourcesService _extractDeviceResourcesService;
    private readonly ProgramRelayFBD.ICommand _deployUtilsCommand;
    private readonly ProgramRelayFBD.ICommand _cleanupDeploymentCommand;

    public ContainersDeviceTarget(
        DeviceDescription deviceDescription,
        IExtractDeviceResourcesService extractDeviceResourcesService,
        ProgramRelayFBD.ICommand deployUtilsCommand,
        ProgramRelayFBD.ICommand cleanupDeploymentCommand,
        System.Drawing.Image deviceImage)
        : base(deviceDescription)
    {
        Image = deviceImage;
        Jalmenex.ProgrammableRelay.Helper.InOutDescriptionVariableIndexSpecification.Instance.IsSatisfied(
            deviceDescription);

        _extractDeviceResourcesService = extractDeviceResourcesService;
        _deployUtilsCommand = deployUtilsCommand;
        _cleanupDeploymentCommand = cleanupDeploymentCommand;
    }

    public override void Deploy()
    {
        _extractDeviceResourcesService.ExtractAllResourcesTo(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath);
        _deployUtilsCommand.Execute();
        DeployFirmware();
    }

    public override void CleanupDeployment()
    {
        _cleanupDeploymentCommand.Execute();
    }

    /// <summary>
    /// Also callable by itself within the assembly to place only the firmware files, without the
    /// other resources or the utils command.
    /// </summary>
    internal void DeployFirmware()
    {
        _extractDeviceResourcesService.ExtractFirmwareFilesTo(JalmenexLogicFolderPath.JalmenexLogicFirmwaresPath);
    }
}
