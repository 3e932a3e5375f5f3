using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Connections
{
    /// <summary>
    /// Parameters and files of one device over a Modbus master. Lengths of parameters are given in
    /// registers.
    /// </summary>
    public interface IModbusConnection
    {
        Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default);

        Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter,
            CancellationToken token = default);

        Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength,
            CancellationToken token = default);

        Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength,
            IModbusValueConverter<T> converter, CancellationToken token = default);

        /// <summary>
        /// Writes a whole file at the given file register; a password, the empty one of a device
        /// without password too, encrypts it, and none leaves it plain. The reporter gets the share
        /// already written in percent.
        /// </summary>
        Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default, Action<int> progressReporter = null);

        /// <summary>
        /// Reads a whole file from the given file register; a password, the empty one too, decrypts
        /// it, and a wrong one fails with a <see cref="System.Security.Cryptography.CryptographicException"/>.
        /// </summary>
        Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default);
    }
}
