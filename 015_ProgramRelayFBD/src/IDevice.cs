/*
 * Device contract covering identity (Dev, Ver, SerialNumber), connection kind and TCP manager, and
 * opening, testing and closing the port or connection. It also covers reading and writing
 * Parameters, a raw byte exchange, a Modbus file write with progress, password and cancellation, a
 * password check, load and enable-logic commands, and Modbus connection and master creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    public interface IDevice
    {
        Parameter Dev { get; }
        Parameter Ver { get; }
        string SerialNumber { get; }
        TcpCommunicationManager TcpManager { get; }
        ConnectionType ConnectionType { get; }

        void OpenPort();
        bool TryOpenPort();
        bool TryClosePort();
        bool TestConnection(out string str);
        Task<bool> TestConnectionAsync(CancellationToken token);
        /// <summary>
        /// getProgress receives int progress values during the write; timeout defaults to -1 when
        /// omitted.
        /// </summary>
        Task WriteFileByModbus(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, CancellationToken cancellationToken, int timeout = -1);
        Task<bool> IsPasswordMatch(string password, CancellationToken token);
        void SendLoadCmd(bool isChecking);
        bool OpenAndRead(Parameter parameter);
        bool OpenAndRead(IEnumerable<Parameter> parameters);
        bool ReadParameter(Parameter parameter);
        bool WriteParameter(Parameter parameter);
        /// <summary>
        /// Sends dataSend and returns the reply through dataReceive; endByte is passed with the
        /// call.
        /// </summary>
        bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte);
        void EnableLogic(DeviceDescription connectedDescription);
        void CloseConnection();
        Task<bool> TryOpenConnection();
        IModbusConnection CreateModbusConnection();
        IModbusMaster InitilializeModbusMaster(int timeout = -1);
    }
}
