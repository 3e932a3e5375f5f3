/*
 * Builds a firmware-selection dialog from two child controls, one for the device and one for its
 * module, whose view models share one presenter. It shows the dialog modally and, on OK, returns
 * the device description and device held by that presenter. Any other result yields null.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal class ShowSelectFirmwareForm : IShowSelectFirmwareForm
{
    public DeviceDescriptionData? Show(Device mainDevice, 
        Jalmenex.ProgrammableRelay.DeviceDescription? connectedDescription, 
        IEnumerable<ApplicationLayer.BoundaryDataObjects.DeviceDescriptionFirmwareVersion> deviceDescriptions, 
        IEnumerable<ApplicationLayer.BoundaryDataObjects.DeviceDescriptionFirmwareVersion> moduleDescriptions)
    {
        var presenter = new SelectFirmwarePresenter();
        var childControls = new Control[]
        {
            new SelectDeviceFirmware(new SelectDeviceFirmwareViewModel(presenter, deviceDescriptions), mainDevice),
            new SelectModuleFirmware(new SelectModuleFirmwareViewModel(presenter, mainDevice, connectedDescription, moduleDescriptions)),
        };
        var dialog = new SelectFirmwareForm(presenter, childControls);
        try
        {
            // The result is read from the shared presenter, because both child view models were
            // given that same presenter.
            return dialog.ShowDialog() == DialogResult.OK ? new DeviceDescriptionData(presenter.SelectedDeviceDescription, presenter.SelectedDevice) : null;
        }
        finally
        {
            // The child controls are disposed explicitly before the dialog, whether ShowDialog
            // returned normally or threw.
            foreach (var control in childControls)
            {
                control?.Dispose();
            }
            dialog.Dispose();
        }
    }
}
