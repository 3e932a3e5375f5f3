using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Asks the host to make the device take its new Ethernet settings: with no parameter the
    /// device is restarted, else the parameter is written.
    /// </summary>
    public sealed class ApplyEthernetSettingsRequest
    {
        public ApplyEthernetSettingsRequest(ModbusParameter applyParameter, IWin32Window owner)
        {
            ApplyParameter = applyParameter;
            Owner = owner;
        }

        public ModbusParameter ApplyParameter { get; }

        public IWin32Window Owner { get; }
    }
}
