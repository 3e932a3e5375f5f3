/*
 * Uploads a compiled user program to a relay. It gets the device password, compiles under
 * temporary domain-event handlers, and may add the algorithm key as an extra file record. It then
 * writes either over SCP, when the device supports it on Ethernet, or over Modbus. Both paths run
 * in the same order: stop the logic, build the .prg, upload every additional file record, upload
 * the .prg, then reboot. They share one progress scheme through WriteAdditionalFileRecords.
 * Finally it closes the Modbus connection if one was used and waits for the device to come back
 * online.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Events;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class WriteCurrentProgramService : IWriteCurrentProgramService
{
    /// <summary>
    /// Name given to the key record; on the SCP path each record's Name is used as the remote file
    /// name.
    /// </summary>
    private const string DefaultKeyFileName = "algorithm.olkey";
    private const string PrgFileName = "current.prg";
    /// <summary>
    /// Modbus file address the .prg image is written to; the SCP path uses PrgFileName instead.
    /// </summary>
    private const ushort ProgramFileAddress = 0xFFF0;

    private readonly IDevice _device;
    private readonly DeviceDescription _deviceDescription;
    private readonly ICheckDevicePasswordService _checkDevicePasswordService;
    private readonly IWriteFileByModbusService _writeFileByModbus;
    private readonly IWriteFileByScpService _writeFileByScpService;
    /// <summary>
    /// Shared list of extra files uploaded before the program; this class may add the key record,
    /// then reads sizes and records back.
    /// </summary>
    private readonly IAdditionalFileRecordRepository _additionalFileRecordRepo;
    private readonly IRunProgramBuilderFile _runProgramBuilderFile;
    private readonly IWaitForDeviceService _waitForDeviceService;
    private readonly IProjectSettingsFacade _projectSettingsFacade;

    public WriteCurrentProgramService(
        IDevice device,
        DeviceDescription deviceDescription,
        ICheckDevicePasswordService checkDevicePasswordService,
        IWriteFileByModbusService writeFileByModbus,
        IAdditionalFileRecordRepository additionalFileRecordRepo,
        IRunProgramBuilderFile runProgramBuilderFile,
        IWaitForDeviceService waitForDeviceService,
        IProjectSettingsFacade projectSettingsFacade,
        IWriteFileByScpService writeFileByScpService)
    {
        _device = device;
        _deviceDescription = deviceDescription;
        _checkDevicePasswordService = checkDevicePasswordService;
        _writeFileByModbus = writeFileByModbus;
        _additionalFileRecordRepo = additionalFileRecordRepo;
        _runProgramBuilderFile = runProgramBuilderFile;
        _waitForDeviceService = waitForDeviceService;
        _projectSettingsFacade = projectSettingsFacade;
        _writeFileByScpService = writeFileByScpService;
    }

    public async Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view)
    {
        // Captured before the first await so that progress callbacks, which may fire on other
        // threads, post their view updates back to the caller's context.
        var syncContext = SynchronizationContext.Current;
        var token = view.CancellationToken;
        var password = await GetDevicePassword(view, token);

        view.SetProgressValue(0, Properties.Resources.FilesBuilding);

        // Each handler lives only for its using block, so these events become CompilerException
        // only while the compiler runs, aborting before anything is sent to the device.
        using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev =>
        {
            throw new CompilerException(ev.Message);
        }))
        using (DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev =>
        {
            throw new CompilerException(ev.Message, ev.Element);
        }))
        using (DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ =>
        {
            throw new CompilerException(Properties.Resources.Master_AllowedRequestCountWasExceeded);
        }))
        using (var memoryStream = new MemoryStream())
        {
            // What RunAsync writes into this stream is dropped with it; the image actually
            // uploaded comes later from _runProgramBuilderFile.
            await compiler.RunAsync(memoryStream, cancellationToken: token).WithAggregatedExceptions();
        }
        
        // Cancellation during compilation is honoured here, before the repository is changed or
        // the device is touched.
        token.ThrowIfCancellationRequested();
        // Must precede the transport writes, because they sum and enumerate the repository records
        // when computing progress and uploading.
        AddKeyFileToAdditionalFileRepository();

        try
        {
            if (CanWriteProgramByScp())
            {
                await WriteProgramByScp(view, password, syncContext, token);
            }
            else
            {
                await WriteProgramByModbus(view, password, syncContext, token);
            }
        }
        catch (AggregateException e)
        {
            // Flatten unwraps nested aggregates to find the root failure. Modbus, SCP and offline
            // errors are rewrapped with a user-facing message, keeping the original as inner
            // exception, and anything else rethrows the original aggregate. Exceptions not wrapped
            // in an AggregateException pass through unchanged.
            var baseException = e.Flatten().GetBaseException();
            throw baseException switch
            {
                ModbusException ex => new ModbusException(Properties.Resources.UserProgramWritingWithError, ex),
                ScpException ex => new ScpException(Properties.Resources.UserProgramWritingWithError, ex),
                DeviceOfflineException ex => new DeviceOfflineException(Properties.Resources.UserProgramNotLoaded, ex),
                _ => e
            };
        }

        // Evaluated again after the write; only the Modbus path uses a device connection that this
        // service closes.
        if (!CanWriteProgramByScp())
        {
            _writeFileByModbus.CloseDeviceConnection(_device);
        }

        view.SetProgressValue(-1, Properties.Resources.String657);
        
        // Any result of the post-reboot wait (given 120000 as its limit) other than Success is
        // reported as the device not being found.
        await _waitForDeviceService.WaitForReboot();
        var result = await _waitForDeviceService.WaitAfterReboot(120000);
        if (result != WaitForDeviceResult.Success)
        {
            throw new DeviceOfflineException(Properties.Resources.DeviceNotFound);
        }
    }

    private void AddKeyFileToAdditionalFileRepository()
    {
        // The key is added only when the device accepts a key and the project has a key file;
        // otherwise the repository is left untouched.
        if (!_deviceDescription.CanSetKey || !_projectSettingsFacade.HasProjectProgramKeyFile())
        {
            return;
        }

        var value = _projectSettingsFacade.GetProgramKeyValueFromFile();
        // A device family that is not ContainersVer2System fails here with
        // InvalidOperationException.
        var containersVersion2System = _deviceDescription.DeviceFamily as ContainersVer2System ?? throw new InvalidOperationException();
        // AlgorithmKeyAddress is parsed as a decimal integer, so a non-numeric string throws
        // FormatException.
        var keyFileOffset = int.Parse(containersVersion2System.AlgorithmKeyAddress);
        // BitConverter lays out the key value in the host's byte order; the parsed address becomes
        // the record's offset.
        _additionalFileRecordRepo.AddRecord(new AdditionalFileRecord(keyFileOffset, DefaultKeyFileName, BitConverter.GetBytes(value)));
    }

    private bool CanWriteProgramByScp()
    {
        // Both conditions are required; a device that supports SCP but is on another connection
        // type is written over Modbus.
        return _deviceDescription.IsScpProtocolSupported && _device.ConnectionType == ConnectionType.Ethernet;

    }

    /// <summary>
    /// Stops the logic first, then builds the .prg, uploads the extra records and the .prg, and
    /// reboots last so the device restarts only after every file is in place.
    /// </summary>
    private async Task WriteProgramByModbus(IProgrammingView view, string password, SynchronizationContext syncContext, CancellationToken token)
    {
        //Останавливаем программу
        await _writeFileByModbus.DisableLogic(password, _device, token).WithAggregatedExceptions();

        //Получаем .prg
        var prgFile = await _runProgramBuilderFile.Run(_deviceDescription.DeviceFamily as ContainersVer2System).WithAggregatedExceptions();

        view.SetProgressValue(1, Properties.Resources.String464);

        // Denominator for all progress reports, so the bar covers extra files and the .prg as one
        // run.
        var totalFilesSize = prgFile.Data.Length + _additionalFileRecordRepo.GetAllRecordsTotalSize();
        //Записываем дополнительные файлы
        var uploadedFilesSize = await WriteAdditionalFileRecords(password, totalFilesSize, token, syncContext, view, WriteAdditionalFileRecordByModbus).WithAggregatedExceptions();

        using (var stream = new MemoryStream(prgFile.Data))
        {
            var prgFileSize = prgFile.Data.Length;
            // The callback offsets this file's percent by uploadedFilesSize so the bar continues
            // where the extra files stopped; writingProgram is false here, whereas the extra
            // records pass true.
            await _writeFileByModbus.WriteFile(stream, ProgramFileAddress,
                    percent => UpdateUploadProgress(percent, prgFileSize, uploadedFilesSize, totalFilesSize, syncContext, view), password, _device, token, -1, false)
                .WithAggregatedExceptions();
        }

        await _writeFileByModbus.RebootDevice(password, _device, token).WithAggregatedExceptions();
    }

    private async Task WriteProgramByScp(IProgrammingView view, string password, SynchronizationContext syncContext, CancellationToken token)
    {
        await _writeFileByScpService.DisableLogic(password, _device, token).WithAggregatedExceptions();

        var prgFile = await _runProgramBuilderFile.Run(_deviceDescription.DeviceFamily as ContainersVer2System).WithAggregatedExceptions();

        view.SetProgressValue(1, Properties.Resources.String464);

        var totalFilesSize = prgFile.Data.Length + _additionalFileRecordRepo.GetAllRecordsTotalSize();

        var uploadedFilesSize = await WriteAdditionalFileRecords(password, totalFilesSize, token, syncContext, view, WriteAdditionalFileRecordByScp).WithAggregatedExceptions();

        using (var stream = new MemoryStream(prgFile.Data))
        {
            // The SCP callback reports bytes rather than percent, so the long overload of
            // UpdateUploadProgress is chosen.
            await _writeFileByScpService.WriteFile(stream, PrgFileName, password, _device, token,
                    size => UpdateUploadProgress(size, uploadedFilesSize, totalFilesSize, syncContext, view))
                .WithAggregatedExceptions();
        }
        
        await _writeFileByScpService.RebootDevice(password, _device, token).WithAggregatedExceptions();
    }

    /// <summary>
    /// Writes the records one after another, each awaited before the next starts, passing the
    /// running byte total so each file's progress starts where the previous one ended. Returns the
    /// summed data lengths, which is 0 when the repository is empty.
    /// </summary>
    private async Task<int> WriteAdditionalFileRecords(string password, int totalFilesSize, CancellationToken token, SynchronizationContext syncContext, IProgrammingView view,
        Func<AdditionalFileRecord, Stream, string, int, int, CancellationToken, SynchronizationContext, IProgrammingView, Task> writeRecord)
    {
        var uploadedFilesSize = 0;

        foreach (var record in _additionalFileRecordRepo.GetAllRecords())
        {
            using (var memory = new MemoryStream(record.Data))
            {
                await writeRecord.Invoke(record, memory, password, totalFilesSize, uploadedFilesSize, token, syncContext, view).WithAggregatedExceptions();
                // Added only after the write completes, so a failed record does not count toward
                // progress.
                uploadedFilesSize += record.Data.Length;
            }
        }

        return uploadedFilesSize;
    }

    private Task WriteAdditionalFileRecordByModbus(AdditionalFileRecord record, Stream fileStream, string password, int totalFilesSize,
        int uploadedFilesSize, CancellationToken token, SynchronizationContext syncContext, IProgrammingView view)
    {
        // ModbusAddress is cast to the 16-bit file address the Modbus write expects.
        return _writeFileByModbus.WriteFile(fileStream, (ushort)record.ModbusAddress,
            percent => UpdateUploadProgress(percent, record.Data.Length, uploadedFilesSize, totalFilesSize, syncContext, view), password, _device, token, -1, true);
    }

    private static void UpdateUploadProgress(int currentFilePercent,
        int currentFileSize, int uploadedFilesSize, int totalSize, SynchronizationContext syncContext, IProgrammingView view)
    {
        // Integer maths on bytes. For example, with 1000 bytes already sent, a 3000-byte file at
        // 50% and a total of 10000, the result is 100 * (1000 + 1500) / 10000 = 25, and the view
        // shows 26. The +1 keeps the bar above the value 1 set before uploading.
        var percent = 100 * (uploadedFilesSize + currentFileSize * currentFilePercent / 100) / totalSize;
        syncContext.Post(_ =>
        {
            view.SetProgressValue(percent + 1, Properties.Resources.String464);
        }, null);
    }

    private Task WriteAdditionalFileRecordByScp(AdditionalFileRecord record, Stream fileStream, string password, int totalFilesSize,
        int uploadedFilesSize, CancellationToken token, SynchronizationContext syncContext, IProgrammingView view)
    {
        return _writeFileByScpService.WriteFile(fileStream, record.Name,  password, _device, token,
            size => UpdateUploadProgress(size, uploadedFilesSize, totalFilesSize, syncContext, view));
    }

    private static void UpdateUploadProgress(long size, int uploadedFilesSize, int totalSize, SynchronizationContext syncContext, IProgrammingView view)
    {
        // Computed in long before the cast. For example, 2000 bytes already sent plus 1000 of the
        // current file out of 10000 gives 30.
        var percent = (int)(100 * (uploadedFilesSize + size) / totalSize);
        syncContext.Post(_ =>
        {
            view.SetProgressValue(percent, Properties.Resources.String464);
        }, null);
    }

    private Task<string> GetDevicePassword(IProgrammingView view, CancellationToken token)
    {
        // The password comes from the stored repository if one exists; otherwise the user is
        // asked, with view.Window passed to the service.
        return _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(_device, view.Window, token);
    }
}
