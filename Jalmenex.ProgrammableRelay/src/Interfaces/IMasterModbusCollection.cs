using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;

namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// The Modbus masters of the interfaces of the relay, one an interface that polls devices.
    /// </summary>
    public interface IMasterModbusCollection
    {
        IEnumerable<MasterModbusInfo> GetMasterModbusCollection();
    }
}
