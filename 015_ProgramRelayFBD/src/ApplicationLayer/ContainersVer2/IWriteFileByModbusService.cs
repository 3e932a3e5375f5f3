/*
 * Modbus operations on an IDevice: writing a file stream to a 16-bit file address with integer
 * progress callbacks, disabling logic, rebooting, and closing the connection. Each asynchronous
 * step takes a password and a cancellation token.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteFileByModbusService
{
    /// <summary>
    /// fileAddress is a ushort, which limits it to 0 through 65535. When omitted, timeout defaults
    /// to -1 and writingProgram to true.
    /// </summary>
    Task WriteFile(Stream fileStream, ushort fileAddress, Action<int> getProgress,
        string password, IDevice device, CancellationToken cancellationToken, int timeout = -1,
        bool writingProgram = true);

    Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken,
        bool writingProgram = true);

    Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken,
        bool writingProgram = true);
    void CloseDeviceConnection(IDevice device);
}
