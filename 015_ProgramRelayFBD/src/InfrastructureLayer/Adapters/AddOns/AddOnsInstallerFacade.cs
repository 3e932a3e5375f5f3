/*
 * Wraps an add-on installer behind the facade interface. It hands out a wait cursor as a
 * disposable for a using block, and passes a MEF composition container and owner window straight
 * to the installer to load add-on commands.
 */
using System.ComponentModel.Composition.Hosting;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

public sealed class AddOnsInstallerFacade : IAddOnsInstallerFacade
{
    private readonly IAddOnsInstaller _addOnsInstaller;

    public AddOnsInstallerFacade(IAddOnsInstaller addOnsInstaller)
    {
        _addOnsInstaller = addOnsInstaller;
    }

    public IDisposable CreateWaitCursor()
    {
        return new WaitCursor();
    }

    internal Task<IEnumerable<NCommand>> LoadCommandFromAddons(CompositionContainer compositionContainer, IWin32Window owner)
    {
        return _addOnsInstaller.LoadDeviceAddOns(compositionContainer, owner);
    }
}
