// Stands in for NModbus4's Modbus.Device.ModbusIpMaster (NModbus4 is not served by the registry):
// a master on a TCP client, Modbus TCP. The client is connected and closed by its owner.
using System.Net.Sockets;
using Modbus.IO;

namespace Modbus.Device
{
    public sealed class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(new ModbusIpTransport(tcpClient));
        }
    }
}
