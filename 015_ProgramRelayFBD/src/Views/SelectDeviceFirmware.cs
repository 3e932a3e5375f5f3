/*
 * Firmware page for the main device. The list, filled by the presenter from the view model's
 * descriptions, supplies the chosen description and version, while the device returned is always
 * the one passed to the constructor.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Страница выбора прошивки прибора: прибор из списка получает прошивку своей версии.
    /// </summary>
    public sealed class SelectDeviceFirmware : UserControl, ISelectFirmwarePage
    {
        private readonly Device _mainDevice;
        private readonly NListView _devices = new NListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };

        public SelectDeviceFirmware(SelectDeviceFirmwareViewModel viewModel, Device mainDevice)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            _mainDevice = mainDevice;
            _devices.Columns.Add(Resources.String14, 200);
            _devices.Columns.Add(Resources.String248, 100);
            Controls.Add(_devices);
            viewModel.Presenter.InitializeListView(_devices, viewModel.DeviceDescriptions);
        }

        public DeviceDescription GetSelectedDeviceDescription()
        {
            return GetSelectedItem().Tag as DeviceDescription;
        }

        public IDevice GetSelectedDevice()
        {
            // Does not depend on the list's selection.
            return _mainDevice;
        }

        public string GetVersion()
        {
            // The version is the text of the second column of the selected row.
            return GetSelectedItem().SubItems[1].Text;
        }

        private ListViewItem GetSelectedItem()
        {
            // Both getters that read the selection throw InvalidOperationException with the
            // DeviceNotSelected text when no row is selected.
            return _devices.SelectedItems.Count > 0
                ? _devices.SelectedItems[0]
                : throw new InvalidOperationException(Resources.DeviceNotSelected);
        }
    }
}
