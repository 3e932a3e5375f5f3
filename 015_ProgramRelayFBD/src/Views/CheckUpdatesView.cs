/*
 * Dialog that shows the program's version and the status of the update check. It starts the check
 * once it is on screen and, when an update is found, lets the user start the installation or open
 * its description. The status text follows the view model through a data binding, while the
 * button, the link and closing the dialog are driven by the view model's PropertyChanged.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Окно обновлений программы: версия программы, итог поиска обновлений и кнопка установки
    /// найденного; окно закрывается, когда установка запущена.
    /// </summary>
    internal sealed class CheckUpdatesView : NForm
    {
        private readonly CheckUpdatesViewModel _viewModel;
        private readonly Label _status = new Label { Dock = DockStyle.Fill };
        /// <summary>
        /// The button starts disabled and the link hidden; both change only when a new release or a
        /// critical update is reported.
        /// </summary>
        private readonly Button _update = new Button { Text = Resources.Update, Dock = DockStyle.Right, AutoSize = true, Enabled = false };
        private readonly LinkLabel _description = new LinkLabel { Text = Resources.SoftUpdate, Dock = DockStyle.Left, AutoSize = true, Visible = false };

        public CheckUpdatesView(CheckUpdatesViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            Text = Resources.Update;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Width = 420;
            Height = 150;
            var version = new Label { Dock = DockStyle.Top, Height = 20, Text = _viewModel.CurrentVersion };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(_update);
            buttons.Controls.Add(_description);
            // Docking is laid out from the last added control back to the first, so the Fill label
            // added first takes only the space left by the Top version label and the Bottom button
            // panel.
            Controls.Add(_status);
            Controls.Add(version);
            Controls.Add(buttons);
            _status.DataBindings.Add(nameof(Label.Text), _viewModel, nameof(CheckUpdatesViewModel.Status));
            this.ReadBindingsOnPropertyChanged(_viewModel);
            _update.Click += (_, _) => _viewModel.RunUpdate();
            _description.LinkClicked += (_, _) => _viewModel.OpenUpdateDescription();
            _viewModel.PropertyChanged += (_, e) =>
            {
                // Closing happens only when the flag turns true. Either kind of found update
                // enables the button and shows the link together.
                if (e.PropertyName == nameof(CheckUpdatesViewModel.IsNeedCloseApplication) && _viewModel.IsNeedCloseApplication)
                {
                    Close();
                }
                else if (e.PropertyName == nameof(CheckUpdatesViewModel.IsNewReleaseFound) || e.PropertyName == nameof(CheckUpdatesViewModel.IsCriticalUpdateFound))
                {
                    _update.Enabled = _description.Visible = _viewModel.IsNewReleaseFound || _viewModel.IsCriticalUpdateFound;
                }
            };
        }

        protected override async void OnShown(EventArgs e)
        {
            // The check starts after base.OnShown, so the dialog is already visible while the
            // check runs.
            base.OnShown(e);
            await _viewModel.CheckAsync();
        }
    }
}
