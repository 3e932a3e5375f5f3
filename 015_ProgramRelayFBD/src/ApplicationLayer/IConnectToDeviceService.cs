/*
 * Reads a device parameter over Modbus from a register and data length. A converter turns the data
 * that was read into the result type.
 */
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.DataConverters;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IConnectToDeviceService
    {
        Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
            IModbusValueConverter<TValue> converter, CancellationToken token = default);
    }
}
