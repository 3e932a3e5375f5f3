/*
 * Dialog for a long operation. Its label and progress bar copy the view model's text, style,
 * maximum and value on every property change, whichever property changed. A change raised on
 * another thread is posted to the form's thread, and the subscription ends when the form is
 * disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Окно прогресса длительной операции: текст и полоса прогресса следуют за моделью
    /// представления, в том числе когда она меняется не в потоке окна.
    /// </summary>
    public class ProgressForm : NForm
    {
        private readonly ProgressViewModel _viewModel;
        private readonly Label _text = new Label { Dock = DockStyle.Top, Height = 32, AutoEllipsis = true };
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
        private readonly Button _cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        public ProgressForm(ProgressViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            Width = 400;
            Height = 130;
            Padding = new Padding(8);
            // Controls dock from the last added back to the first, so the text sits at the top,
            // the bar under it and the cancel button at the bottom.
            Controls.Add(_cancel);
            Controls.Add(_progress);
            Controls.Add(_text);
            _cancel.Click += (_, _) => Close();
            // The first copy runs before subscribing, so the form opens with the view model's
            // current state.
            UpdateFromViewModel();
            _viewModel.PropertyChanged += OnViewModelChanged;
        }

        public bool IsCancelButtonEnabled
        {
            get { return _cancel.Enabled; }
            set { _cancel.Enabled = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _viewModel.PropertyChanged -= OnViewModelChanged;
            base.Dispose(disposing);
        }

        private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change that arrives after disposal is ignored. BeginInvoke posts the update
            // without blocking the thread that raised the change.
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(new Action(UpdateFromViewModel));
            else
                UpdateFromViewModel();
        }

        private void UpdateFromViewModel()
        {
            _text.Text = _viewModel.Text;
            _progress.Style = _viewModel.IsMarqueStyle ? System.Windows.Forms.ProgressBarStyle.Marquee : System.Windows.Forms.ProgressBarStyle.Continuous;
            // The bar needs a Maximum of at least 1 and a Value no greater than Maximum: a
            // MaxValue of 0 gives 1, and a Value of 150 with a MaxValue of 100 is shown as 100.
            _progress.Maximum = Math.Max(_viewModel.MaxValue, 1);
            _progress.Value = Math.Min(_viewModel.Value, _progress.Maximum);
        }
    }
}
