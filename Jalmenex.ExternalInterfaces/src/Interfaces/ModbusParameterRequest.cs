using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Asks the host to read the parameters from the device.
    /// </summary>
    public class ModbusParameterRequest
    {
        public ModbusParameterRequest(IEnumerable<ModbusParameter> parameters)
        {
            Parameters = parameters.ToList();
        }

        public IReadOnlyList<ModbusParameter> Parameters { get; }
    }
}
