/*
 * Uploads a firmware stream to a device over Modbus or SCP, then waits for the device to come back
 * after reboot. WriteFirmwareAsync picks SCP only for an Ethernet connection to a device whose
 * description supports SCP; WriteFirmwareToDeadDeviceAsync always uses Modbus. Both transport
 * paths run the same steps in order: get the password, disable logic, write the file while posting
 * progress to the captured synchronization context, switch the view to marquee progress, and
 * reboot. They then pause for 5000, wait for the reboot, and require WaitAfterReboot(120000) to
 * return Success. Transport failures are unwrapped and rethrown with a message that names the
 * device.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Firmwares;

/// <summary>
/// Сервис для заливки прошивки в устройство
/// </summary>
public sealed class WriteDeviceFirmwareService : WriteFirmwareService
{
    
    /// <summary>
    /// Target device. Its connection type takes part in the transport choice, and it is passed to
    /// every transport call.
    /// </summary>
    private readonly IDevice _device;
    
    /// <summary>
    /// Supplies the SCP support flag, the device family that sets the Modbus write address, and the
    /// name used in error messages.
    /// </summary>
    private readonly DeviceDescription _deviceDescription;

    private readonly ITaskDelayService _taskDelayService;

    private readonly DetermineFirmwareAddressService _determineFirmwareAddress;

    private readonly IWaitForDeviceService _waitForDeviceService;

    private readonly IWriteFileByModbusService _writeFileByModbus;
    
    private readonly IWriteFileByScpService _writeFileByScpService;
    
    /// <summary>
    /// Конструктор
    /// </summary>
    public WriteDeviceFirmwareService(
        IDevice device,
        DeviceDescription deviceDescription,
        ITaskDelayService taskDelayService, 
        IWaitForDeviceService waitForDeviceService,
        IWriteFileByModbusService writeFileByModbus,
        IWriteFileByScpService writeFileByScpService,
        IWin32Window ownerWindow,
        IShowingMessage showingMessage,
        string promptMessage,
        IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService,
        ICheckDevicePasswordService checkDevicePasswordService)
        : base(
            ownerWindow,
            showingMessage,
            promptMessage,
            readDeviceFirmwareVersionService,
            checkDevicePasswordService)
    {
        _taskDelayService = taskDelayService;
        _writeFileByModbus = writeFileByModbus;
        _writeFileByScpService = writeFileByScpService;
        _device = device;
        _deviceDescription = deviceDescription;
        _waitForDeviceService = waitForDeviceService;

        // Created here rather than injected. Only the Modbus path uses it, to turn the device
        // family into a write address.
        _determineFirmwareAddress = new DetermineFirmwareAddressService();
    }
    
    /// <inheritdoc />
    protected override Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream)
    {
        // If SCP is not possible, Modbus is used. It is the fallback for every device and
        // connection.
        if (!CanWriteProgramByScp())
        {
            return WriteFirmwareByModbus(view, firmwareStream);
        }
        
        return WriteFirmwareByScp(view, firmwareStream);
    }
    
    /// <inheritdoc />
    protected override Task WriteFirmwareToDeadDeviceAsync(IProgrammingView view, Stream firmwareStream)
    {
        // A dead device skips the SCP check and always takes the Modbus path, whatever the
        // connection type.
        return WriteFirmwareByModbus(view, firmwareStream);
    }
    
    private bool CanWriteProgramByScp()
    {
        // Both conditions must hold. For example, an SCP-capable device on a non-Ethernet
        // connection still gets Modbus.
        return _deviceDescription.IsScpProtocolSupported &&
            _device.ConnectionType == DomainLayer.ConnectionType.Ethernet;
    }
    
    private async Task WriteFirmwareByModbus(IProgrammingView view, Stream firmwareStream)
    {
        // Captured before the first await, so that progress callbacks can be posted back to the
        // caller's context.
        var syncContext = SynchronizationContext.Current;
        var token = view.CancellationToken;
        // Read outside the try block, so a failure here is not rewrapped with the device name.
        var password = await GetDevicePassword(_device, view, token);

        try
        {
            await _writeFileByModbus.DisableLogic(password, _device, token).WithAggregatedExceptions();
            // Checks for cancellation after logic is disabled and before any firmware is written.
            // OperationCanceledException is not an AggregateException, so it passes through the
            // catch unchanged.
            token.ThrowIfCancellationRequested();
            
            // The write address comes from the device family, converted with as. Progress reports
            // s + 1, so a callback value of 0 shows as 1.
            await _writeFileByModbus.WriteFile(
                firmwareStream, 
                _determineFirmwareAddress.DetermineFromDeviceDescription(
                    _deviceDescription.DeviceFamily as Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System),
                s =>
                    syncContext.Post(
                        _ => view.SetProgressValue(s + 1), null),
                password,
                _device,
                token).WithAggregatedExceptions();
            
            // The upload is done. The view switches to an indeterminate bar for the reboot.
            view.StartMarqueeProgress();
            
            await _writeFileByModbus.RebootDevice(password, _device, token).WithAggregatedExceptions();
        }
        catch (AggregateException ex)
        {
            // Flatten plus GetBaseException reaches the innermost cause. ModbusException and
            // DeviceOfflineException are rethrown as new exceptions whose message names the device
            // and whose inner exception is the original. Anything else rethrows the aggregate
            // itself, which resets its stack trace; the suppression comment accepts that.
            throw ex.Flatten().GetBaseException() switch
            {
                ModbusException e =>
                    new ModbusException(
                        string.Format(Resources.FirmwareUpdateFailure, _deviceDescription.Name), e),
                DeviceOfflineException e =>
                    new DeviceOfflineException(
                        string.Format(Resources.FirmwareWritingOffileError, _deviceDescription.Name), e),
                _ =>
                    // ReSharper disable once PreserveStackTrace
                    ex
            };
        }

        // Runs only after the try block finishes without an exception.
        _writeFileByModbus.CloseDeviceConnection(_device);

        // This delay takes the token, so it can be cancelled. The two reboot waits below do not
        // take it.
        await _taskDelayService.Delay(5000, token);

        await _waitForDeviceService.WaitForReboot();

        // Any result other than Success becomes a DeviceOfflineException that asks the user to
        // reconnect.
        var waitAfterReboot = await _waitForDeviceService.WaitAfterReboot(120000);
        if (waitAfterReboot != WaitForDeviceResult.Success)
            throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation);
    }
    
    private async Task WriteFirmwareByScp(IProgrammingView view, Stream firmwareStream)
    {
        var syncContext = SynchronizationContext.Current;
        var token = view.CancellationToken;
        var password = await GetDevicePassword(_device, view, token);
        // Length is read before the upload and serves as the denominator for percent progress.
        // This requires a stream that supports Length.
        var firmwareFileSize = firmwareStream.Length;

        try
        {
            await _writeFileByScpService.DisableLogic(password, _device, token).WithAggregatedExceptions();
            // Same cancellation checkpoint as the Modbus path, between disabling logic and
            // writing.
            token.ThrowIfCancellationRequested();
            
            // The file is always uploaded under the fixed name firmware.fw.
            await _writeFileByScpService.WriteFile(
                firmwareStream, 
                "firmware.fw",
                password,
                _device,
                token,
                size => UpdateUploadProgress(size, firmwareFileSize, syncContext, view))
                .WithAggregatedExceptions();
            
            view.StartMarqueeProgress();
            
            await _writeFileByScpService.RebootDevice(password, _device, token).WithAggregatedExceptions();
        }
        catch (AggregateException ex)
        {
            // Same unwrapping as the Modbus path, with ScpException in place of ModbusException.
            throw ex.Flatten().GetBaseException() switch
            {
                ScpException e =>
                    new ScpException(
                        string.Format(Resources.FirmwareUpdateFailure, _deviceDescription.Name), e),
                DeviceOfflineException e =>
                    new DeviceOfflineException(
                        string.Format(Resources.FirmwareWritingOffileError, _deviceDescription.Name), e),
                _ =>
                    // ReSharper disable once PreserveStackTrace
                    ex
            };
        }

        // Same 5000 pause and reboot checks as the Modbus path. There is no close-connection step
        // before them here.
        await _taskDelayService.Delay(5000, token);

        await _waitForDeviceService.WaitForReboot();

        var waitAfterReboot = await _waitForDeviceService.WaitAfterReboot(120000);
        if (waitAfterReboot != WaitForDeviceResult.Success)
            throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation);
    }

    private static void UpdateUploadProgress(
        long size,
        long totalSize,
        SynchronizationContext syncContext,
        IProgrammingView view)
    {
        // 100L makes the product a long before dividing, and integer division truncates. Example:
        // size 512 of 2048 gives 51200 / 2048 = 25. A totalSize of 0 makes the division throw
        // DivideByZeroException.
        var percent = (int)(100L * size / totalSize);
        syncContext.Post(
            _ => view.SetProgressValue(
                percent,
                Resources.String464), null);
    }
}
