/*
 * Parses a received frame into a Frame and exposes its parts through the Modbus message interface.
 * Initialize must be called before any property is read, because every property dereferences the
 * parsed frame.
 */
using Modbus.Message;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;


namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal class OnlineDebugEthernetResponse : IModbusMessage
{
    private Frame? _frame;

    #region Implementation of IModbusRequestResponse

    public void Initialize(byte[] frame)
    {
        if (frame == null)
        {
            throw new ArgumentNullException(nameof(frame));
        }

        // Four bytes are required: slave address, function code and a two-byte length.
        if (frame.Length < 4)
        {
            throw new FormatException(Resources.OnlineDebug_FrameSizeTooSmall);
        }
        
        void CheckDataSize()
        {
            // Bytes 2 and 3 are reversed before ToUInt16, so on a little-endian host frame[2] is
            // the high byte. For example, 00 02 means exactly 2 bytes must follow index 3.
            byte[] bytes = frame.Skip(2).Take(2).Reverse().ToArray();
            int expectedLength = BitConverter.ToUInt16(bytes, 0);
            int actualLength = frame.Skip(4).ToArray().Length;

            if (expectedLength != actualLength)
            {
                throw new FormatException(Resources.OnlineDebug_DataSizeTooSmall);
            }
        }

        CheckDataSize();

        byte slaveAddress = frame[0];
        byte functionCode = frame[1];
        // Everything after the slave address, starting with the function code.
        // ModbusEthernet.SendData relies on this layout when it strips the first 3 bytes.
        byte[] protocolDataUnit = frame.Skip(1).Take(frame.Length - 1).ToArray();
        byte[] messageFrame = frame.ToArray();

        // The transaction id starts at 0. It can be set afterwards through the TransactionId
        // property.
        _frame = new Frame(functionCode, messageFrame, protocolDataUnit, slaveAddress, 0);
    }

    public byte FunctionCode
    {
        get => _frame!.FunctionCode;
        set => throw new NotSupportedException();
    }

    public byte SlaveAddress
    {
        get => _frame!.SlaveAddress;
        set => _frame!.SlaveAddress = value;
    }

    public byte[] MessageFrame => _frame!.MessageFrame;

    public byte[] ProtocolDataUnit => _frame!.ProtocolDataUnit;

    public ushort TransactionId
    {
        get => _frame!.TransactionId;
        set => _frame!.TransactionId = value;
    }

    #endregion
}
