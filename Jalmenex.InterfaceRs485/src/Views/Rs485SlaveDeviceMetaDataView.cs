/*
 * Read-only WinForms panel that stacks a bold header, a picture, the creation and modification
 * texts and a pin grid from top to bottom. Assigning ViewModel swaps the data source of the shared
 * BindingSource and resets it, which makes every bound control re-read its value at once. The
 * control owns the binding source and disposes it with itself.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;

namespace Jalmenex.InterfaceRs485.Views
{
    /// <summary>
    /// Shows the details of a device template: its header, picture, dates and variables. All
    /// fields are bound one way through a single binding source.
    /// </summary>
    public sealed class Rs485SlaveDeviceMetaDataView : UserControl
    {
        private readonly BindingSource _bindingSource;

        public Rs485SlaveDeviceMetaDataView()
        {
            _bindingSource = new BindingSource();
            // The bold font is derived from the control's own Font, so it follows the inherited
            // size and family.
            var headerLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) };
            var imageBox = new PictureBox { Dock = DockStyle.Top, Height = 64, SizeMode = PictureBoxSizeMode.Zoom };
            var creationLabel = new Label { Dock = DockStyle.Top, AutoSize = true };
            var modificationLabel = new Label { Dock = DockStyle.Top, AutoSize = true };
            var pinsGrid = new DataGridView
            {
                Dock = DockStyle.Top,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };

            // The final true turns on formatting, so values that are not strings are converted for
            // display.
            headerLabel.DataBindings.Add("Text", _bindingSource, nameof(DeviceTemplateMetaDataViewModel.HeaderText), true);
            imageBox.DataBindings.Add("Image", _bindingSource, nameof(DeviceTemplateMetaDataViewModel.Image), true);
            creationLabel.DataBindings.Add("Text", _bindingSource, nameof(DeviceTemplateMetaDataViewModel.CreationData), true);
            modificationLabel.DataBindings.Add("Text", _bindingSource, nameof(DeviceTemplateMetaDataViewModel.ModificationData), true);
            pinsGrid.DataBindings.Add("DataSource", _bindingSource, nameof(DeviceTemplateMetaDataViewModel.Pins), true);
            // Clears the selection after each rebind, so no row looks selected in the read-only
            // list.
            pinsGrid.DataBindingComplete += (sender, args) => pinsGrid.ClearSelection();

            // Docked controls stack in reverse order of adding.
            Controls.Add(pinsGrid);
            Controls.Add(modificationLabel);
            Controls.Add(creationLabel);
            Controls.Add(imageBox);
            Controls.Add(headerLabel);
            AutoSize = true;
        }

        [Bindable(true, BindingDirection.OneWay)]
        public DeviceTemplateMetaDataViewModel ViewModel
        {
            get => _bindingSource.DataSource as DeviceTemplateMetaDataViewModel;
            set
            {
                // A null view model leaves the last template shown, as the other detail views do.
                if (value == null)
                    return;

                _bindingSource.DataSource = value;
                // false because only the values changed, not the shape of the data.
                _bindingSource.ResetBindings(false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the binding source is disposed here; base.Dispose disposes the child controls.
            if (disposing)
                _bindingSource.Dispose();
            base.Dispose(disposing);
        }
    }
}
