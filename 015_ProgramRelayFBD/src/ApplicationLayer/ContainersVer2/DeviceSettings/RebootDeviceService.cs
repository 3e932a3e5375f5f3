using Jalmenex.ExternalInterfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Restarts the device, so that the settings written to it take effect.
/// </summary>
internal class RebootDeviceService
{
    private readonly IWriteFileByModbusService _writeFileService;
    private readonly ICheckDevicePasswordService _checkDevicePasswordService;

    public RebootDeviceService(IWriteFileByModbusService writeFileService, ICheckDevicePasswordService checkDevicePasswordService)
    {
        _writeFileService = writeFileService ?? throw new ArgumentNullException(nameof(writeFileService));
        _checkDevicePasswordService = checkDevicePasswordService ?? throw new ArgumentNullException(nameof(checkDevicePasswordService));
    }

    /// <summary>
    /// The password is taken from the repository, or asked from the user, before the device is
    /// told to restart.
    /// </summary>
    public async Task Reboot(IDevice device, IWin32Window owner)
    {
        var password = await _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(device, owner);
        await _writeFileService.RebootDevice(password, device, default, false);
    }
}
