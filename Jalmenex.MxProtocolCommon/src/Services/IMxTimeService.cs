/*
 * Reads and writes a device clock as a RealDateTime, using the Modbus master and token passed to
 * each call; TimeServiceContainer30 implements it.
 */
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Services
{
    /// <summary>
    /// The real-time clock of a device.
    /// </summary>
    public interface IMxTimeService
    {
        Task<RealDateTime> ReadDateTimeAsync(IModbusMaster master, CancellationToken token);

        Task WriteDateTimeAsync(RealDateTime dateTime, IModbusMaster master, CancellationToken token);
    }
}
