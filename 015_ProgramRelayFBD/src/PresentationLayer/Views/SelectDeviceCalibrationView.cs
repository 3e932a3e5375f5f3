/*
 * A modal list from which the user picks one device name for calibration. Names are listed in the
 * order given and the first is preselected, so OK returns a choice whenever the list is not empty.
 * A double click also closes the dialog with OK, and SelectedItem gives the chosen name.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Views;

/// <summary>
/// Выбор прибора для калибровки среди найденных: основного и его модулей.
/// </summary>
public sealed class SelectDeviceCalibrationView : Form
{
    private readonly ListBox _names = new ListBox { Dock = DockStyle.Fill };

    public SelectDeviceCalibrationView(IEnumerable<string> names)
    {
        Text = "Выбор прибора для калибровки";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        // ToArray<object> builds the object array that AddRange takes and enumerates names once; a
        // null names throws here.
        _names.Items.AddRange(names.ToArray<object>());
        if (_names.Items.Count > 0)
            _names.SelectedIndex = 0;
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
        var ok = new Button { Text = "ОК", DialogResult = DialogResult.OK };
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);
        Controls.Add(_names);
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
        // A double click anywhere in the list closes with OK and keeps whatever item is selected
        // at that moment.
        _names.DoubleClick += (_, _) => DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The cast gives null when nothing is selected, as with an empty name list.
    /// </summary>
    public string SelectedItem => _names.SelectedItem as string;
}
