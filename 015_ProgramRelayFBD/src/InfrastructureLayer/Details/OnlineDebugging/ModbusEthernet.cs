/*
 * Sends online-debug payloads to a device over Modbus TCP as a custom-function request and returns
 * only the data part of the reply. The library's retry count is switched off while a debug session
 * is open.
 */
using Modbus.Device;
using Jalmenex.OnlineDebugOpenHost;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal class ModbusEthernet : IDebuggingTransport
{
    #region Ctor

    /// <summary>
    /// Throws if the supplied master is not a ModbusIpMaster.
    /// </summary>
    public ModbusEthernet(byte slaveAddress, Modbus.Device.ModbusMaster modbusIpMaster)
    {
        _slaveAddress = slaveAddress;
        _modbusIpMaster = modbusIpMaster as ModbusIpMaster ?? throw new ArgumentException(nameof(modbusIpMaster));
    }

    #endregion

    #region IDebuggingTransport members

    /// <summary>
    /// Saves the transport's retry count and sets it to zero. CloseConnection restores the saved
    /// value, so the two calls must be made in that order.
    /// </summary>
    public void OpenConnection()
    {
        _attempts = _modbusIpMaster.Transport.Retries;
        _modbusIpMaster.Transport.Retries = 0;
    }

    public void CloseConnection()
    {
        _modbusIpMaster.Transport.Retries = _attempts;
    }

    public Task<byte[]> SendData(IEnumerable<byte> data, CancellationToken token)
    {
        const int functionCode = 65;
        var request = new OnlineDebugRequest(functionCode, _slaveAddress, data);

        OnlineDebugEthernetResponse? response;

        // The blocking ExecuteCustomMessage runs on the thread pool. Cancellation is checked only
        // after the call returns or fails, not during it.
        return Task.Run(() =>
        {
            try
            {
                response = _modbusIpMaster.ExecuteCustomMessage<OnlineDebugEthernetResponse>(request);
            }
            catch (InvalidOperationException exception)
            {
                // A failure that happened after cancellation is reported as cancellation.
                // Otherwise it is rethrown as IOException with the original as the inner
                // exception.
                token.ThrowIfCancellationRequested();
                throw new IOException(exception.Message, exception);
            }

            token.ThrowIfCancellationRequested();
            // The protocol data unit starts at the function code, so skipping 3 bytes drops it and
            // the two length bytes. For example, frame 01 41 00 02 AA BB has the unit 41 00 02 AA
            // BB and returns AA BB.
            return response!.ProtocolDataUnit.Skip(3)
                .Take(response.ProtocolDataUnit.Length - 3).ToArray();
        }, token);
    }

    #endregion

    #region Private fields

    private const int AttemptCount = 1;

    private readonly byte _slaveAddress;

    private readonly ModbusIpMaster _modbusIpMaster;
    private int _attempts;

    #endregion
}
