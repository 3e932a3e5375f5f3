/*
 * A modal progress dialog for firmware programming. Callers set the maximum and the values of the
 * progress bar, and they watch CancellationToken, which the Cancel button signals.
 * StartMarqueeProgress hides the bar, shows a status label and disables Cancel for the device
 * check after the update. The form owns the cancellation source and disposes it together with
 * itself.
 */
using System;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

public sealed partial class FirmwareForm : NForm, IProgrammingView, ApplicationLayer.ContainersVer2.DeviceSystemFiles.IFirmwareView
{
    /// <summary>
    /// Disposed in the constructor's Disposed handler, so reading CancellationToken after the form
    /// is disposed throws ObjectDisposedException.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;

    public Form Window => this;

    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public void SetMaximumProgress(int value)
    {
        progressProgramming.Properties.Maximum = value;
    }

    /// <summary>
    /// The message is ignored; only the value is applied.
    /// </summary>
    public void SetProgressValue(int value, string message)
    {
        SetProgressValue(value);
    }

    public void SetProgressValue(int value)
    {
        // Negative values are dropped, so a value of -1 leaves the bar where it was.
        if (value >= 0)
        {
            progressProgramming.Properties.Value = value;
        }
    }

    public void StartMarqueeProgress()
    {
        progressProgramming.Visible = false;
        deviceCheckAfterUpdateLabel.Visible = true;
        deviceCheckAfterUpdateLabel.Text = Resources.FirmwareUpdateCheckInProgress;
        buttonCancel.Enabled = false;
    }

    public void Close(DialogResult result)
    {
        // DialogResult.None keeps any result already set on the form.
        if (result != DialogResult.None)
            DialogResult = result;

        base.Close();
    }

    public void SubscribeToLoadEvent(EventHandler loadEventHandler)
    {
        Load += loadEventHandler;
        // Unhooking the handler on dispose stops the form from keeping the caller's delegate
        // alive.
        Disposed += (sender, e) => Load -= loadEventHandler;
    }

    public FirmwareForm()
    {
        InitializeComponent();
        _cancellationTokenSource = new CancellationTokenSource();

        Disposed += (sender, args) => _cancellationTokenSource.Dispose();
    }

    public FirmwareForm(string version, string text) : this()
    {
        Text = Resources.String248 + " " + version;
        nRichTextLabel1.Item.Text = text;
    }

    /// <summary>
    /// Text shown above the progress.
    /// </summary>
    public string Content
    {
        get => nRichTextLabel1.Item.Text;
        set => nRichTextLabel1.Item.Text = value;
    }

    DialogResult IProgrammingView.ShowDialog(IWin32Window owner) => base.ShowDialog(owner);

    private void OnCancel(object sender, EventArgs e)
    {
        // This only signals the token, and the work that observes it decides when to stop.
        _cancellationTokenSource.Cancel();
    }
}
