/*
 * Loads device add-ons from a MEF composition container asynchronously and returns them as menu
 * commands. The owner window is passed along with the container.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface IAddOnsInstaller
{
    Task<IEnumerable<NCommand>> LoadDeviceAddOns(CompositionContainer compositionContainer, IWin32Window owner);
}
