/*
 * A modal dialog without window buttons that shows a message and a marquee bar while the presenter
 * waits for the device during online debugging. The wait starts when the form loads, and its
 * completion sets the result to Yes. Both buttons cancel the presenter's wait; No also sets its
 * result at once, while Cancel sets none, and a cancellation that ends the wait becomes Cancel in
 * the load handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Окно, которое ждет ответа устройства во время онлайн-отладки. Ответ устройства закрывает его
    /// с результатом Yes; отмена ожидания дает Cancel, отказ от отладки дает No.
    /// </summary>
    public sealed class DeviceNotAnsweredView : NForm
    {
        private readonly DeviceNotAnsweredPresenter _presenter;

        public DeviceNotAnsweredView(DeviceNotAnsweredPresenter presenter)
        {
            // A null presenter throws at once, before any control is built.
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            Text = Jalmenex.ExternalInterfaces.Brand.Current.AppTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // With no control box there is no close button, so the dialog closes only when a
            // result is set.
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 110);

            var message = new Label { Dock = DockStyle.Fill, Text = Resources.OnlineDebug_DeviceNotAnswered, TextAlign = ContentAlignment.MiddleCenter };
            var progress = new ProgressBar { Dock = DockStyle.Bottom, Style = System.Windows.Forms.ProgressBarStyle.Marquee, Height = 16 };
            // The right-to-left flow puts the first button added, Cancel, at the far right.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Отмена" };
            cancel.Click += (_, _) => _presenter.Cancel();
            var no = new Button { Text = "Нет" };
            no.Click += (_, _) =>
            {
                _presenter.Cancel();
                // Set right after the cancel call, so the load handler finds a result already set
                // and keeps No.
                DialogResult = DialogResult.No;
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(no);
            // Docking is laid out from the last control added, so the buttons sit at the very
            // bottom, the bar above them, and the label fills the rest.
            Controls.Add(message);
            Controls.Add(progress);
            Controls.Add(buttons);
            Load += OnLoad;
        }

        /// <summary>
        /// async void, so every end of the wait is turned into a result here.
        /// </summary>
        private async void OnLoad(object sender, EventArgs e)
        {
            try
            {
                // Awaited on the UI thread's context, so the result is set on the form's own
                // thread.
                await _presenter.WaitForDevice();
                DialogResult = DialogResult.Yes;
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is AggregateException aggregate && aggregate.Flatten().GetBaseException() is OperationCanceledException)
            {
                // The check keeps a No that is already set; otherwise a cancelled wait closes with
                // Cancel. Exceptions other than cancellation are not caught here.
                if (DialogResult == DialogResult.None)
                    DialogResult = DialogResult.Cancel;
            }
        }
    }
}
