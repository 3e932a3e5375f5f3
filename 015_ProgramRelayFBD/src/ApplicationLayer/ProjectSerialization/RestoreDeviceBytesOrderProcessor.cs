/*
 * Step in a chain that upgrades old projects. For projects older than 2.10.0 it inverts the
 * byte-order flag of each RS-485 device model, then passes the command on to the next step if one
 * exists.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using Jalmenex.InterfaceRs485.Models;
using ProgramRelayFBD.DomainLayer;

internal sealed class RestoreDeviceBytesOrderProcessor : IUpdateOldProjectCommandProcessor
{
    private readonly Version _satisfyingProjectVersion;
    private readonly IUpdateOldProjectCommandProcessor? _next;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public RestoreDeviceBytesOrderProcessor(IProjectSettingsModelRepository projectSettingsModelRepository, IUpdateOldProjectCommandProcessor? next = null)
    {
        _satisfyingProjectVersion = new Version(2, 10, 0);
        _projectSettingsModelRepository = projectSettingsModelRepository;
        _next = next;
    }

    public void Handle(UpdateOldProjectCommand command)
    {
        // Versions compare component by component: 2.9.5 is below 2.10.0 and gets the flags
        // inverted, while 2.10.0 and later are passed on unchanged.
        if (command.ProjectVersion >= _satisfyingProjectVersion)
        {
            _next?.Handle(command);
            return;
        }

        var devices = _projectSettingsModelRepository.GetRs485Devices().OfType<BaseRs485DeviceModel>();
        foreach (var device in devices)
        {
            // The flag is toggled rather than set, so running this step twice on the same project
            // restores the original order.
            device.IsElderByteForward = !device.IsElderByteForward;
        }

        _next?.Handle(command);
    }
}
