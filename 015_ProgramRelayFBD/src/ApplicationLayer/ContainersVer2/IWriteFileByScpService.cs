/*
 * Counterparts of IWriteFileByModbusService for file writing, disabling logic and rebooting on an
 * IDevice, each asynchronous with a password and a cancellation token. Files are named by string
 * here, and progress arrives as long values through an optional callback.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteFileByScpService
{
    Task WriteFile(Stream fileStream, string fileName, string password,
        IDevice device, CancellationToken cancellationToken, Action<long> uploadCallback = null);

    Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken);

    Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken);
}
