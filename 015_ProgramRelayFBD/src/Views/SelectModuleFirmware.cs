/*
 * Firmware page for an expansion module. It shows a list of module descriptions filled by the
 * presenter and a slot number, and the view model builds the returned device from the two.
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
    /// Страница выбора прошивки модуля расширения: модуль из списка и слот прибора, в котором он
    /// стоит.
    /// </summary>
    public sealed class SelectModuleFirmware : UserControl, ISelectFirmwarePage
    {
        private readonly SelectModuleFirmwareViewModel _viewModel;
        private readonly NListView _modules = new NListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly NumericUpDown _slotNumber = new NumericUpDown { Dock = DockStyle.Bottom, Minimum = 1 };

        public SelectModuleFirmware(SelectModuleFirmwareViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _modules.Columns.Add(Resources.String14, 200);
            _modules.Columns.Add(Resources.String248, 100);
            // The slot runs from 1 to SlotCount; a SlotCount of 0 still leaves 1 as the only
            // choice.
            _slotNumber.Maximum = Math.Max(1, viewModel.SlotCount);
            Controls.Add(_modules);
            // Added after the list, the slot box is docked first and takes the bottom edge, and
            // the list fills the rest.
            Controls.Add(_slotNumber);
            viewModel.Presenter.InitializeListView(_modules, viewModel.ModuleDescriptions);
        }

        public DeviceDescription GetSelectedDeviceDescription()
        {
            return GetSelectedItem().Tag as DeviceDescription;
        }

        public IDevice GetSelectedDevice()
        {
            // Throws when no module is selected, because the description is read through
            // GetSelectedItem. The decimal slot value is passed on as uint.
            return _viewModel.GetModuleDevice((uint)_slotNumber.Value, GetSelectedDeviceDescription());
        }

        public string GetVersion()
        {
            return GetSelectedItem().SubItems[1].Text;
        }

        private ListViewItem GetSelectedItem()
        {
            return _modules.SelectedItems.Count > 0
                ? _modules.SelectedItems[0]
                : throw new InvalidOperationException(Resources.DeviceNotSelected);
        }
    }
}
