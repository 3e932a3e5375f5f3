/*
 * Builds a fixed dialog with the device image on the left, a rich text label for the device
 * information, and Export and OK buttons along the bottom. Everything comes from
 * InformationPresenter: the image and whether export is allowed are read once in the constructor,
 * the information lines when the window loads, and the export runs on a click. A failure of either
 * call is shown in a message box, and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Окно сведений о подключенном устройстве: изображение устройства, сведения, прочитанные из
    /// него, и перенос его настроек в проект.
    /// </summary>
    public sealed class Information : NForm
    {
        private readonly InformationPresenter _presenter;
        private readonly NRichTextLabel _informationLabel;
        private readonly NButton _exportButton;

        public Information(InformationPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            Text = "Сведения об устройстве";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 320);

            var pictureBox = new PictureBox
            {
                Dock = DockStyle.Left,
                Width = 160,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = _presenter.Image
            };
            _informationLabel = new NRichTextLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                Padding = new Padding(8)
            };
            _informationLabel.Item.TextAlign = ContentAlignment.TopLeft;

            _exportButton = new NButton
            {
                Text = "Перенести в проект",
                AutoSize = true,
                Enabled = _presenter.IsExportEnabled
            };
            _exportButton.Click += OnExportClick;
            var closeButton = new NButton
            {
                Text = Resources.Ok,
                DialogResult = DialogResult.OK,
                AutoSize = true
            };
            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true,
                Padding = new Padding(4)
            };
            // The flow runs right to left, so OK, added first, sits at the right edge with Export
            // to its left.
            buttons.Controls.Add(closeButton);
            buttons.Controls.Add(_exportButton);

            // Docking is laid out from the last added control backwards: the buttons take the
            // bottom, then the picture takes the left, and the label, added first, fills the rest.
            Controls.Add(_informationLabel);
            Controls.Add(pictureBox);
            Controls.Add(buttons);
            // Enter and Esc both press OK, whose DialogResult closes a modal dialog with OK.
            AcceptButton = closeButton;
            CancelButton = closeButton;
            Load += OnLoad;
        }

        /// <summary>
        /// The information is read from the device once the window shows.
        /// </summary>
        private async void OnLoad(object sender, EventArgs e)
        {
            try
            {
                var lines = await _presenter.GetDeviceInformation();
                // The lines are joined with <br/> tags for the rich text label's markup.
                _informationLabel.Item.Text = string.Join("<br/>", lines.ToArray());
            }
            catch (Exception exception)
            {
                // Errors in this async void handler end here: the base exception's message is
                // shown and the label is left unchanged.
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
        }

        private void OnExportClick(object sender, EventArgs e)
        {
            try
            {
                _presenter.ExportToProject();
                // Export is switched off only after it succeeds, so it runs once per window; after
                // a failure it can be tried again.
                _exportButton.Enabled = false;
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
        }
    }
}
