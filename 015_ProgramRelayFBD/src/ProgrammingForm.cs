using System;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD;

/// <summary>
/// The window shown while a program is written to the device: the progress of the write with
/// its current step, and a button that cancels the write through the caller's token source.
/// </summary>
public sealed class ProgrammingForm : NForm, IProgrammingView
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly NProgressBar _progressBar;
    private readonly Label _messageLabel;
    private readonly NButton _cancelButton;

    /// <summary>
    /// The token source stays the caller's; the form only cancels it.
    /// </summary>
    public ProgrammingForm(CancellationTokenSource cancellationTokenSource)
    {
        _cancellationTokenSource = cancellationTokenSource ?? throw new ArgumentNullException(nameof(cancellationTokenSource));

        _messageLabel = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        _progressBar = new NProgressBar { Dock = DockStyle.Top, Height = 24 };
        _progressBar.Properties.ShowText = true;
        _cancelButton = new NButton { Dock = DockStyle.Bottom, Height = 28, Text = "Отмена" };
        _cancelButton.Click += (_, _) => _cancellationTokenSource.Cancel();

        Text = Brand.Current.AppTitle;
        ClientSize = new System.Drawing.Size(360, 100);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        StartPosition = FormStartPosition.CenterParent;
        ControlBox = false;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        ShowInTaskbar = false;
        Controls.Add(_cancelButton);
        Controls.Add(_progressBar);
        Controls.Add(_messageLabel);
    }

    public Form Window => this;

    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    DialogResult IProgrammingView.ShowDialog(IWin32Window owner) => ShowDialog(owner);

    public void SetMaximumProgress(int value)
    {
        _progressBar.Properties.Maximum = value;
    }

    /// <summary>
    /// Negative values leave the bar at its last position.
    /// </summary>
    public void SetProgressValue(int value, string message)
    {
        SetProgressValue(value);
        _messageLabel.Text = message;
    }

    public void StartMarqueeProgress()
    {
        _progressBar.Visible = false;
        _cancelButton.Enabled = false;
    }

    public void SetProgressValue(int value)
    {
        if (value >= 0)
        {
            _progressBar.Properties.Value = value;
        }
    }

    public void Close(DialogResult result)
    {
        // None keeps whatever DialogResult the form already has.
        if (result != DialogResult.None)
            DialogResult = result;

        base.Close();
    }

    public void SubscribeToLoadEvent(EventHandler loadEventHandler)
    {
        Load += loadEventHandler;
        Disposed += (sender, e) => Load -= loadEventHandler;
    }
}
