/*
 * Thin wrapper over AddOnsInstaller. It passes command loading straight through, so the returned
 * sequence stays lazy, and it supplies a WaitCursor as an IDisposable for callers to scope.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Ninject.Modules;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
    public sealed class AddOnsInstallerFacade
    {
        private readonly AddOnsInstaller _addOnsInstaller;

        public AddOnsInstallerFacade(AddOnsInstaller addOnsInstaller)
        {
            _addOnsInstaller = addOnsInstaller;
        }

        internal IDisposable CreateWaitCursor()
        {
            return new WaitCursor();
        }

        internal IEnumerable<NCommand> LoadCommandFromAddons(INinjectModule ninjectModule, IWin32Window owner)
        {
            return _addOnsInstaller.LoadDeviceAddOns(ninjectModule, owner);
        }
    }
}
