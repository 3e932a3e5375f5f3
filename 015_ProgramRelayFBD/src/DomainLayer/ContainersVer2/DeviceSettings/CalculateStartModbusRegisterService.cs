/*
 * Computes the first Modbus register for a device instance as StartModbusRegister plus ExpOffset
 * times the instance number; for example, 100 + 10 × 3 = 130.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings
{
    public sealed class CalculateStartModbusRegisterService
    {
        public int CalculateByInstanceNumber(int instanceNumber, AutoParamSettings autoParamSettings)
        {
            return autoParamSettings.StartModbusRegister
                   + autoParamSettings.ExpOffset * instanceNumber;
        }
    }
}
