using System.IO;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Device on an RS-485 or Ethernet network of the relay.
    /// </summary>
    public interface IRs485DeviceInfo : IModbusDevice
    {
        bool IsElderRegForward { get; }

        bool IsElderByteForward { get; }

        /// <summary>
        /// A new variable of the given type, not yet added to the device.
        /// </summary>
        IRs485VariableInfo CreateVariableModel(VariableType variableType);

        void SerializeAsTemplate(Stream stream);
    }
}
