/*
 * Dialog that asks for a key file name and creates the file through KeyFileViewModel. The OK
 * button has no dialog result of its own, so the form closes only after Create succeeds and
 * DialogResult is set. Cancel closes it at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer.Presenters;

namespace ProgramRelayFBD.PresentationLayer.Views;

/// <summary>
/// Окно создания файла ключа защиты программы: имя файла и создание по кнопке ОК.
/// </summary>
public sealed class KeyFileView : NForm
{
    private readonly KeyFileViewModel _viewModel;
    private readonly TextBox _name = new TextBox { Dock = DockStyle.Top };

    public KeyFileView(KeyFileViewModel viewModel)
    {
        _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

        Text = "Создание файла ключа";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(360, 90);

        var label = new Label { Dock = DockStyle.Top, Text = "Имя файла ключа:", AutoSize = true };
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
        var ok = new Button { Text = "ОК" };
        ok.Click += OnOkClick;
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);
        // Both controls dock to the top, and the box is added before the label, so the label docks
        // first and appears above the box.
        Controls.Add(_name);
        Controls.Add(label);
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    /// <summary>
    /// The window stays open when the file cannot be created, so that another name can be given.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        try
        {
            // The name is trimmed, so "  key1 " creates "key1". A blank name, an existing file and
            // a failed write all reach the catch below as InvalidOperationException.
            _viewModel.Create(_name.Text.Trim());
            DialogResult = DialogResult.OK;
        }
        catch (InvalidOperationException ex)
        {
            MessageBoxEx.Show(this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
    }
}
