/*
 * Sends files to a device through its own Modbus file-write call. Stopping the logic and rebooting
 * are expressed as short text files written to fixed file addresses, each encoded with the
 * device's code page. Callers supply the password, device and token on every call, since the
 * service holds only the device description.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class WriteFileByModbusService : IWriteFileByModbusService
{
     private const ushort StopProgrammFileAddress = 0x5000;
     private const ushort RebootDeviceFileAddress = 0xDEAD;

     private readonly DeviceDescription _deviceDescription;

     public WriteFileByModbusService(DeviceDescription deviceDescription)
     {
         _deviceDescription = deviceDescription;
     }

    public Task WriteFile(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, IDevice device, CancellationToken cancellationToken, int timeout = 0, bool writingProgram = true)
    {
        // Forwards directly to the device, passing the caller's progress callback and timeout.
        return device.WriteFileByModbus(fileStream, fileAddress, getProgress, password, cancellationToken, timeout);
    }
    
    public Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
    {
        return WriteCommandFile("stopProgramm", StopProgrammFileAddress, password, device, cancellationToken, writingProgram);
    }

    public Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
    {
        return WriteCommandFile("I will restart the device now!", RebootDeviceFileAddress, password, device, cancellationToken, writingProgram);
    }

    public void CloseDeviceConnection(IDevice device)
    {
        device.CloseConnection();
    }

    private async Task WriteCommandFile(string commandName, ushort fileAddress, string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
    {
        // The command text is encoded with the device's code page; the write gets no progress
        // callback and a timeout of -1.
        using (var stopProgrammFileStream = new MemoryStream(Encoding.GetEncoding(_deviceDescription.CodePage).GetBytes(commandName)))
        {
            // The stream is disposed only after the write task has completed.
            await device.WriteFileByModbus(stopProgrammFileStream, fileAddress, null, password, cancellationToken, -1);
        }
    }
}
