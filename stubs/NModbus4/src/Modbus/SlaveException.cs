// Stands in for NModbus4's Modbus.SlaveException (NModbus4 is not served by the registry): the
// exception response of a slave, or a response the caller's message refuses.
using System;

namespace Modbus
{
    /// <summary>
    /// Unlike NModbus4, whose SlaveException also has a deserializing constructor and a
    /// GetObjectData override that stores the slave fields, this stub has neither, so SlaveAddress,
    /// FunctionCode and SlaveExceptionCode are not serialized.
    /// </summary>
    [Serializable]
    public class SlaveException : Exception
    {
        public SlaveException()
        {
        }

        public SlaveException(string message) : base(message)
        {
        }

        internal SlaveException(byte slaveAddress, byte functionCode, byte exceptionCode)
            : base($"Slave {slaveAddress} answered function {functionCode} with exception code {exceptionCode}: {Describe(exceptionCode)}.")
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = exceptionCode;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }

        private static string Describe(byte exceptionCode)
        {
            switch (exceptionCode)
            {
                case 1: return "illegal function";
                case 2: return "illegal data address";
                case 3: return "illegal data value";
                case 4: return "slave device failure";
                case 5: return "acknowledge";
                case 6: return "slave device busy";
                case 8: return "memory parity error";
                case 10: return "gateway path unavailable";
                case 11: return "gateway target device failed to respond";
                default: return "unknown exception code";
            }
        }
    }
}
