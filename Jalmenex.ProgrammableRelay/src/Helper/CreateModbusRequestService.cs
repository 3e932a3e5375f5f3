using System;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Makes the requests with which the Modbus master of the relay reads and writes a variable of a
    /// device: the address of the device, the function, the first register and the count of
    /// registers, low byte first.
    /// </summary>
    public sealed class CreateModbusRequestService
    {
        public IEnumerable<byte[]> Create(IModbusDeviceInfo device, IModbusVariableInfo variable)
        {
            if (variable.GetReadFunction() != 0)
            {
                yield return Create(device, variable, variable.GetReadFunction());
            }

            if (variable.GetWriteFunction() != 0)
            {
                yield return Create(device, variable, variable.GetWriteFunction());
            }
        }

        private static byte[] Create(IModbusDeviceInfo device, IModbusVariableInfo variable, byte function)
        {
            var register = checked((ushort)variable.GetRegisterNumber());
            var count = checked((ushort)variable.GetRegisterCount());
            return new[]
            {
                checked((byte)device.Address),
                function,
                (byte)register, (byte)(register >> 8),
                (byte)count, (byte)(count >> 8)
            };
        }
    }
}
