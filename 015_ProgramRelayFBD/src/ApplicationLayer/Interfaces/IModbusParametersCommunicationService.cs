/*
 * Declares reading and writing Modbus parameters by register address, either typed through an
 * IModbusValueConverter or untyped through a runtime Type and raw bytes, each returning a Task
 * with optional cancellation.
 */
using Jalmenex.MxProtocolCommon.DataConverters;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    internal interface IModbusParametersCommunicationService
    {
        Task<T> ReadParameter<T>(ushort address, int dataLength, IModbusValueConverter<T> converter, CancellationToken token = default(CancellationToken));
        Task WriteParameter<T>(ushort address, T data, IModbusValueConverter<T> converter, CancellationToken token = default(CancellationToken));
        Task<object> ReadParameter(ushort address, int dataLength, Type parameterType, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// This write takes bytes that are already encoded, so it needs no converter and no length.
        /// </summary>
        Task WriteParameter(ushort address, byte[] data, CancellationToken token = default(CancellationToken));
    }
}
