/*
 * Wraps a received online-debug frame as a Modbus message. Initialize validates the byte array,
 * splits it and stores a Frame that every property reads. Properties used before Initialize
 * dereference a null frame.
 */
using System;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;
using ProgramRelayFBD.Properties;
using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
  public sealed class OnlineDebugSerialResponse : IModbusMessage
  {
    private Frame _frame;

    public void Initialize(byte[] frame)
    {
      if (frame == null)
        throw new ArgumentNullException("frame");

      // Four bytes are needed before CheckDataSize reads the size from bytes 2 and 3.
      if (frame.Length < 4)
        throw new FormatException(Resources.OnlineDebug_FrameSizeTooSmall);

      CheckDataSize();

      var functionCode = frame[0];
      var transactId = frame[1];
      var data = frame.Skip(1).Take(frame.Length - 3).ToArray();
      // Drops the last two bytes. The data also stops before those bytes and starts at byte 1.
      var messageFrame = frame.Take(frame.Length - 2).ToArray();

      _frame = new Frame(transactId, messageFrame, data, functionCode, 0);


      void CheckDataSize()
      {
        var dataWithoutCrcAndHeaderBytes = frame.Skip(4).ToArray();

        // The bytes are reversed before BitConverter, so on a little-endian host byte 2 is the
        // high byte. Example: a 10-byte frame with size bytes 00 04 passes, because 4 + 2 equals
        // the 6 bytes after the header.
        var sizeFromHeader = BitConverter.ToUInt16(frame.Skip(2).Take(2).Reverse().ToArray(), 0);

        if (sizeFromHeader + 2 != dataWithoutCrcAndHeaderBytes.Length)
        {
          throw new FormatException(Resources.OnlineDebug_DataSizeTooSmall);
        }
      }
    }

    public byte FunctionCode
    {
      get => _frame!.FunctionCode;
      set => throw new InvalidOperationException();
    }

    public byte SlaveAddress
    {
      get => _frame.SlaveAddress;
      set => _frame.SlaveAddress = value;
    }

    public byte[] MessageFrame => _frame.MessageFrame;

    public byte[] ProtocolDataUnit => _frame.ProtocolDataUnit;

    public ushort TransactionId
    {
      get => _frame.TransactionId;
      set => _frame.TransactionId = value;
    }
  }
}
