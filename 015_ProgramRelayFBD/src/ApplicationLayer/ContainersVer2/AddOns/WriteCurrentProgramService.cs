/*
 * Compiles the current project and publishes the finished device program. WriteProgramAsync first
 * runs the compiler while three domain events are turned into CompilerException. It then gathers
 * the device's system files into the additional-file repository and asks the builder for the
 * program file. Last, it publishes BuildProcessCompletedVer2Event, which carries the program bytes
 * and the additional files. The description, repositories and builder come in once through the
 * constructor and are shared by every call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2.Events;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using ProgramRelayFBD.Properties;
using DomainEvents = DomainTemplates.DomainEvents;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.AddOns;

public sealed class WriteCurrentProgramService: IWriteCurrentProgramService
{
    private readonly DeviceDescription _deviceDescription;
    private readonly IEventAggregator _eventAggregator;
    private readonly IAdditionalFileRecordRepository _additionalFileRecordRepo;
    private readonly IDeviceSystemFileRepository _deviceSystemFileRepo;
    private readonly IRunProgramBuilderFile _runProgramBuilderFile;
    
    public WriteCurrentProgramService(DeviceDescription deviceDescription, IEventAggregator eventAggregator, IAdditionalFileRecordRepository additionalFileRecordRepo, IDeviceSystemFileRepository deviceSystemFileRepo, IRunProgramBuilderFile runProgramBuilderFile)
    {
        _deviceDescription = deviceDescription;
        _eventAggregator = eventAggregator;
        _additionalFileRecordRepo = additionalFileRecordRepo ?? throw new ArgumentNullException(nameof(additionalFileRecordRepo));
        _deviceSystemFileRepo = deviceSystemFileRepo;
        _runProgramBuilderFile = runProgramBuilderFile ?? throw new ArgumentNullException(nameof(runProgramBuilderFile));
    }

    public async Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view)
    {
        
        // Each registration is disposed when its using block ends, so these events abort with a
        // CompilerException only while the compiler runs.
        using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev => throw new CompilerException(ev.Message)))
        {
            using (DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev => throw new CompilerException(ev.Message, ev.Element)))
            {
                using (DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ => throw new CompilerException(Resources.Master_AllowedRequestCountWasExceeded.FromHtml())))
                {
                    using MemoryStream memoryStream = new MemoryStream();

                    // The compiler's output goes to a memory stream local to this block, and the
                    // later steps read no bytes from it.
                    await compiler.RunAsync(memoryStream, null, view.CancellationToken).WithAggregatedExceptions();
                }
            }
        }

        // Checked once between compiling and collecting files, so a cancellation seen here stops
        // before any system file is added to the repository.
        view.CancellationToken.ThrowIfCancellationRequested();
        
        // Each system file stored for the device's Dev value becomes a record keyed by its Modbus
        // address, and loading gets the same cancellation token.
        await foreach (var systemFile in _deviceSystemFileRepo.LoadByDevValue(_deviceDescription.Dev, view.CancellationToken))
        {
            _additionalFileRecordRepo.AddRecord(new AdditionalFileRecord(systemFile.AddressByModbus, systemFile.Name, systemFile.Data));
        }

        // The 'as' cast gives null when the device family is not a ContainersVer2System, and the
        // builder then receives that null.
        var prgFile = await _runProgramBuilderFile.Run(_deviceDescription.DeviceFamily as ContainersVer2System);

        // Select is deferred, so ConvertTo runs only when the file sequence is enumerated by the
        // event or its receivers.
        _eventAggregator.Publish(new BuildProcessCompletedVer2Event(prgFile.Data, _additionalFileRecordRepo.GetAllRecords().Select(ConvertTo)));
    }

    /// <summary>
    /// Copies a record into the resource type; the constructor order here is address, data, name,
    /// unlike the record's address, name, data.
    /// </summary>
    [SuppressMessage("ReSharper", "HeapView.ObjectAllocation.Evident")]
    private static AdditionalResourceFile ConvertTo(AdditionalFileRecord additionalFileRecord)
    {
        return new AdditionalResourceFile(additionalFileRecord.ModbusAddress, additionalFileRecord.Data, additionalFileRecord.Name);
    }
}
