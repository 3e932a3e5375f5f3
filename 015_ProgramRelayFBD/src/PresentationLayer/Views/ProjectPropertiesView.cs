/*
 * A modal dialog that shows each of the presenter's property pages as a tab and applies them
 * together on OK. Pages that are Controls are docked into their tab; any other page still gets a
 * tab titled with its Text, but the tab is empty. OK asks the presenter to Apply: a non-null error
 * is shown in a message box and keeps the dialog open, while null closes it with OK. Cancel closes
 * without calling Apply.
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
/// Окно свойств проекта: по вкладке на страницу свойств.
/// </summary>
public sealed class ProjectPropertiesView : NForm
{
    private readonly ProjectPropertiesPresenter _presenter;

    public ProjectPropertiesView(ProjectPropertiesPresenter presenter)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

        Text = "Свойства проекта";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(520, 420);

        var tabs = new TabControl { Dock = DockStyle.Fill };
        foreach (var page in _presenter.Pages)
        {
            var tab = new TabPage(page.Text);
            // Only a page that is also a Control can be hosted inside the tab.
            if (page is Control control)
            {
                control.Dock = DockStyle.Fill;
                tab.Controls.Add(control);
            }
            tabs.TabPages.Add(tab);
        }

        // With right-to-left flow and Cancel added first, Cancel sits at the right edge and OK to
        // its left.
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
        // OK has no DialogResult, so the form stays open until OnOkClick sees Apply succeed.
        var ok = new Button { Text = "ОК" };
        ok.Click += OnOkClick;
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);
        // The tabs are added before the button panel, so the fill-docked tabs take only the space
        // the bottom panel leaves.
        Controls.Add(tabs);
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    private void OnOkClick(object sender, EventArgs e)
    {
        var error = _presenter.Apply();
        // Only null counts as success; an empty string is not null, so it would also be shown and
        // keep the dialog open.
        if (error != null)
        {
            MessageBoxEx.Show(this, error, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            return;
        }
        DialogResult = DialogResult.OK;
    }
}
