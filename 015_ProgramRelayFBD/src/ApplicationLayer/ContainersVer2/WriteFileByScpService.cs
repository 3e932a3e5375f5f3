/*
 * Sends files to a device over SCP on port 22 as a fixed user into a fixed home folder, using the
 * device's current IP address. Stopping the logic and rebooting are text files with fixed names,
 * encoded with the device's code page, uploaded the same way as program files.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class WriteFileByScpService : IWriteFileByScpService
{
    /// <summary>
    /// The stop-logic command goes to this file name, while rebooting uses RebootFileName.
    /// </summary>
    private const string CommandFileName = "Command.file";
    private const string RebootFileName = "Reboot.now";
    private const int Port = 22;
    private const string UserName = "user";
    private const string DefaultPassword = "<default-device-password>";
    private const string TargetFolder = @"/home/user";

    private readonly DeviceDescription _deviceDescription;
    private readonly IScpConnection _connection;

    public WriteFileByScpService(DeviceDescription deviceDescription, IScpConnection connection)
    {
        _deviceDescription = deviceDescription;
        _connection = connection;
    }

    public Task WriteFile(Stream fileStream, string fileName, string password, IDevice device, CancellationToken cancellationToken, Action<long> uploadCallback = null)
    {
        return WriteFileByScp(fileStream, fileName, password, device, cancellationToken, uploadCallback);
    }

    public Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken)
    {
        return WriteCommandFile("stopProgramm", CommandFileName, password, device, cancellationToken);
    }

    public Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken)
    {
        return WriteCommandFile("I will restart the device now!", RebootFileName, password, device, cancellationToken);
    }

    private async Task WriteCommandFile(string commandName, string fileName, string password, IDevice device, CancellationToken cancellationToken)
    {
        // using keeps the stream alive until the SCP write has finished.
        using var stream = new MemoryStream(Encoding.GetEncoding(_deviceDescription.CodePage).GetBytes(commandName));
        await WriteFileByScp(stream, fileName, password, device, cancellationToken);
    }
    
    private Task WriteFileByScp(Stream fileStream, string fileName, string password, IDevice device, CancellationToken cancellationToken, Action<long> uploadCallback = null)
    {
        // A null or empty password falls back to DefaultPassword, so every write, including
        // command files, carries some credential.
        password = string.IsNullOrEmpty(password) ? DefaultPassword : password;

        // The target host is read from the device's TCP manager on every call, so each write goes
        // to whatever address is current at that moment; the upload callback receives byte counts.
        return _connection.WriteFile(fileName, fileStream, TargetFolder, device.TcpManager.CurrentIp.ToString(), Port, UserName, password, cancellationToken, uploadCallback);
    }
}
