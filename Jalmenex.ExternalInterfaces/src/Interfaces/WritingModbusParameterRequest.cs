using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Asks the host to write the parameters to the device; messages to the user have the owner
    /// window.
    /// </summary>
    public sealed class WritingModbusParameterRequest : ModbusParameterRequest
    {
        public WritingModbusParameterRequest(IEnumerable<ModbusParameter> parameters, IWin32Window owner) : base(parameters)
        {
            Owner = owner;
        }

        public IWin32Window Owner { get; }
    }
}
