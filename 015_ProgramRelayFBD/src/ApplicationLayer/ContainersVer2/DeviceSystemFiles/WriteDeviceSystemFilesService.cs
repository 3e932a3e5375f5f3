/*
 * Both public methods count the system files stored for the device's Dev value and return Yes at
 * once when there are none. Write first gets a password from the repository or the user, through
 * the view's window and cancellation token, while WriteToDeadDevice passes null. WriteFiles then
 * sets the progress maximum to the count, reads the files from the repository one by one, writes
 * each at its Modbus address, and advances the progress after each file. Cancellation inside that
 * loop gives No; finishing the loop gives Yes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;

/// <summary>
/// Writes the system files of the device's package into the device by Modbus, each at its own
/// address, showing the progress in the firmware view. A device without system files is done at
/// once.
/// </summary>
public sealed class WriteDeviceSystemFilesService : IWriteDeviceSystemFilesService
{
    private readonly IDevice _device;
    private readonly IDeviceSystemFileRepository _deviceSystemFileRepository;
    private readonly ICheckDevicePasswordService _checkDevicePasswordService;

    public WriteDeviceSystemFilesService(IDevice device, IDeviceSystemFileRepository deviceSystemFileRepository, ICheckDevicePasswordService checkDevicePasswordService)
    {
        _device = device ?? throw new ArgumentNullException(nameof(device));
        _deviceSystemFileRepository = deviceSystemFileRepository ?? throw new ArgumentNullException(nameof(deviceSystemFileRepository));
        // Unlike the other two dependencies, the password service is stored without a null check.
        _checkDevicePasswordService = checkDevicePasswordService;
    }

    public async Task<DialogResult> Write(IFirmwareView firmwareView)
    {
        if (firmwareView == null) throw new ArgumentNullException(nameof(firmwareView));

        var count = await _deviceSystemFileRepository.CountByDevValue(_device.Dev.Value);
        if (count == 0)
            return DialogResult.Yes;

        // This call lies outside the try in WriteFiles, so an OperationCanceledException raised
        // while getting the password reaches the caller instead of becoming No.
        var password = await _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(_device, firmwareView.Window, firmwareView.CancellationToken);
        return await WriteFiles(firmwareView, count, password);
    }

    /// <summary>
    /// A device that does not answer in its normal state is asked for no password.
    /// </summary>
    public async Task<DialogResult> WriteToDeadDevice(IFirmwareView firmwareView)
    {
        if (firmwareView == null) throw new ArgumentNullException(nameof(firmwareView));

        var count = await _deviceSystemFileRepository.CountByDevValue(_device.Dev.Value);
        return count == 0 ? DialogResult.Yes : await WriteFiles(firmwareView, count, null);
    }

    private async Task<DialogResult> WriteFiles(IFirmwareView firmwareView, int count, string password)
    {
        var token = firmwareView.CancellationToken;
        var written = 0;
        // The earlier count sets the maximum, and written goes up by one after each file: with 3
        // files the progress reads 1, 2 and then 3.
        firmwareView.SetMaximumProgress(count);
        try
        {
            await foreach (var file in _deviceSystemFileRepository.LoadByDevValue(_device.Dev.Value, token))
            {
                firmwareView.Content = file.Name;
                // Each file's data is copied into its own MemoryStream, which is disposed once the
                // write finishes.
                using var stream = new MemoryStream(file.Data.ToArray());
                // The per-file progress callback does nothing, so the view moves forward only
                // after a whole file is written.
                await _device.WriteFileByModbus(stream, file.AddressByModbus, _ => { }, password, token);
                firmwareView.SetProgressValue(++written, file.Name);
            }
        }
        catch (OperationCanceledException)
        {
            // Files written before the cancellation are not undone here; the method only returns
            // No.
            return DialogResult.No;
        }

        return DialogResult.Yes;
    }
}
