// Stands in for NModbus4's Modbus.Device.ModbusSerialMaster (NModbus4 is not served by the
// registry): a master on a serial port, Modbus RTU. The port is opened and closed by its owner.
using System.IO.Ports;
using Modbus.IO;

namespace Modbus.Device
{
    public sealed class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(serialPort));
        }
    }
}
