using System;
using System.IO;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views;

/// <summary>
/// Project property page with what the main presenter knows of the project: its device, its
/// file and the file's creation and modification dates. Nothing here is editable.
/// </summary>
public sealed class ProjectInformationView : UserControl, IProjectPropertyPage
{
    private readonly TableLayoutPanel _table;

    public ProjectInformationView(FormPresenter presenter)
    {
        if (presenter == null) throw new ArgumentNullException(nameof(presenter));

        _table = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            Padding = new Padding(8),
            AutoScroll = true
        };
        _table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        var device = presenter.GetDeviceDescription();
        AddRow(Resources.DeviceName, device?.Name ?? Resources.DeviceNotSelected);

        var fileName = presenter.GetProjectFileName();
        var fileExists = !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
        AddRow(Resources.ProjectFile, string.IsNullOrEmpty(fileName) ? Resources.ProjectNotSaved : fileName);
        AddRow(Resources.CreationDate, fileExists ? File.GetCreationTime(fileName).ToString("G") : Resources.CreationDateIsUnknown);
        if (fileExists)
        {
            AddRow(Resources.ModificationDate, File.GetLastWriteTime(fileName).ToString("G"));
        }

        Controls.Add(_table);
    }

    /// <summary>
    /// The page changes nothing.
    /// </summary>
    public void OnOk()
    {
    }

    public string GetError()
    {
        return string.Empty;
    }

    private void AddRow(string caption, string value)
    {
        var row = _table.RowCount++;
        _table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        _table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
        // A read-only text box lets the user copy the path.
        _table.Controls.Add(new TextBox { Text = value, ReadOnly = true, BorderStyle = BorderStyle.None, Dock = DockStyle.Fill }, 1, row);
    }
}
