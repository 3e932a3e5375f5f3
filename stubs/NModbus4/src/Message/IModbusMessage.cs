// Stands in for NModbus4's Modbus.Message.IModbusMessage (NModbus4 is not served by the registry):
// a request or response that the masters send and parse. Requests give their frame without the
// checksum; a response is filled by Initialize from the received frame.
namespace Modbus.Message
{
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        /// <summary>
        /// Slave address followed by the protocol data unit.
        /// </summary>
        byte[] MessageFrame { get; }

        /// <summary>
        /// Function code followed by the data.
        /// </summary>
        byte[] ProtocolDataUnit { get; }

        /// <summary>
        /// Modbus TCP transaction identifier; unused over RTU.
        /// </summary>
        ushort TransactionId { get; set; }

        /// <summary>
        /// Over RTU the frame holds the slave address, the PDU and the CRC; over TCP the unit
        /// identifier and the PDU.
        /// </summary>
        void Initialize(byte[] frame);
    }
}
