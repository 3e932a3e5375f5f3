using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Представляет оболочку перед <see cref="IModbusConnection"/> для сохранения режима
    /// открытости последовательного порта на время отработки логики класса.
    /// </summary>
    internal sealed class SerialPortModbusConnection : IModbusConnection
    {
        /// <summary>
        /// Задает синхронизирующий объект.
        /// </summary>
        private static object _lockObject = new object();        
        /// <summary>
        /// The inner connection performs the actual protocol exchange; this class adds only port
        /// lifetime around it and never changes arguments or results.
        /// </summary>
        private readonly IModbusConnection _modbusConnection;
        private readonly Device _device;

        public SerialPortModbusConnection(IModbusConnection modbusConnection, Device device)
        {                       
            _modbusConnection = modbusConnection;
            _device = device;
        }

        #region InterfaceMembers

        public Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default)
        {
            // Every interface member routes through OpenThenClosePort, so a read or write on a
            // closed port opens it for that call alone.
            return OpenThenClosePort(() => _modbusConnection.WriteParameter(data, master, register, token));
        }

        public Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter, CancellationToken token = default)
        {
            return OpenThenClosePort(() => _modbusConnection.WriteParameter(data, master, register, converter, token));
        }

        public Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength, CancellationToken token = default)
        {
            return OpenThenClosePort(() => _modbusConnection.ReadParameter(master, register, dataLength, token));
        }

        public Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength, IModbusValueConverter<T> converter, CancellationToken token = default)
        {
            return OpenThenClosePort(() => _modbusConnection.ReadParameter(master, register, dataLength, converter, token));
        }

        public Task WriteFile(byte[] file, IModbusMaster master, ushort register, string? password = null, CancellationToken token = default, Action<int>? progressReporter = null)
        {
            return OpenThenClosePort(() => _modbusConnection.WriteFile(file, master, register, password, token, progressReporter));
        }

        public Task<byte[]> ReadFile(IModbusMaster master, ushort register, string? password = null, CancellationToken token = default)
        {
            return OpenThenClosePort(() => _modbusConnection.ReadFile(master, register, password, token));
        }

        #endregion

        /// <summary>
        /// Вначале пробует открыть порт, после
        /// выполнения <paramref name="func"/> пробует закрыть порт, если открыл его сам.
        /// </summary>
        /// <param name="func">Задает делегат, представляющий собой <see cref="Func{TResult}"/>,
        /// выполнение которого находится между операциями открытия и закрытия
        /// последовательного порта.</param>        
        private async Task OpenThenClosePort(Func<Task> func)
        {
            var opened = false;
            try
            {
                // A failed open is not reported here: the wrapped call still runs, and any
                // resulting failure surfaces from the inner connection.
                opened = !_device.SerialPort.IsOpen && _device.TryOpenPort();
                await func();
            }
            finally
            {
                // Runs after the awaited operation completes, faults or is cancelled through the
                // token, so a port opened here is released on every path and any exception from
                // the wrapped call still propagates to the caller; a port that was open stays open.
                if (opened)
                    _device.TryClosePort();
            }
        }

        /// <summary>
        /// Вначале пробует открыть порт, после
        /// выполнения <paramref name="func"/> пробует закрыть порт, если открыл его сам.
        /// </summary>
        /// <typeparam name="TResult">Задает тип возвращаемого параметра <paramref name="func"/></typeparam>
        /// <param name="func">Задает делегат, представляющий собой <see cref="Func{TResult}"/>,
        /// выполнение которого находится между операциями открытия и закрытия
        /// последовательного порта.</param>
        /// <returns>Возвращает результат, обозначенный <typeparamref name="TResult"/></returns>
        private async Task<TResult> OpenThenClosePort<TResult>(Func<Task<TResult>> func)
        {
            // The delegate is invoked inside the try, so if it throws synchronously before
            // returning a task, the finally still closes the port it opened.
            var opened = false;
            try
            {
                opened = !_device.SerialPort.IsOpen && _device.TryOpenPort();
                // Awaiting here rather than returning the task keeps the finally from running
                // until the result is available.
                return await func();
            }
            finally
            {
                if (opened)
                    _device.TryClosePort();
            }
        }
    }
}
