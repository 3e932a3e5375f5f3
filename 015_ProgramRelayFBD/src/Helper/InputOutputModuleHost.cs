/*
 * Gives I/O modules the device description chosen at construction, the shared list of module
 * descriptions, and message boxes owned by a given window and captioned with the application
 * title.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Proxies;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Helper
{
    public sealed partial class InputOutputModuleHost : IModuleHost
    {
        private readonly DeviceDescription _deviceDescription;
        private readonly IWin32Window _owner;

        internal InputOutputModuleHost(DeviceDescription deviceDescription, IWin32Window owner)
        {
            // Only the owner is required; the device description is stored as given, null
            // included.
            if (owner == null)
                throw new ArgumentNullException("owner");

            _deviceDescription = deviceDescription;
            _owner = owner;
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, System.Drawing.Image image)
        {
            return MessageBoxEx.Show(_owner, text, Brand.Current.AppTitle, buttons, image);
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        public IEnumerable<DeviceDescription> GetModuleDescriptions()
        {
            // Module descriptions come from the shared agent instance, not from the stored device
            // description.
            return ModuleDescriptionAgent.Instance.GetModuleDescriptions();
        }
    }
}
