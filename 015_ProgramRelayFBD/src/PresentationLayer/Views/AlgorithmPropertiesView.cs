/*
 * Builds a two-column table of captions and text boxes bound to the algorithm presenter, tagging
 * each box with the name of the property it edits. When the presenter reports a property change,
 * that tag leads back to the box, and the presenter's indexer supplies the text for the error
 * icon. ProjectPropertiesPresenter calls OnOk only after the GetError of every page came back
 * empty.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views;

/// <summary>
/// Project property page of the algorithm: name (only for devices with version-2 containers),
/// group, number and the three parts of its version. Every field is bound to the presenter,
/// which checks the value as it is typed; the error icon beside a field shows the check's message.
/// </summary>
public sealed class AlgorithmPropertiesView : UserControl, IProjectPropertyPage
{
    private readonly AlgorithmPropertiesPresenter _presenter;
    private readonly ErrorProvider _errorProvider = new() { BlinkStyle = ErrorBlinkStyle.NeverBlink };
    private readonly TableLayoutPanel _table;

    public AlgorithmPropertiesView(AlgorithmPropertiesPresenter presenter)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

        _table = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            Padding = new Padding(8),
            AutoScroll = true
        };
        // Captions take their own width, and the field column takes all the rest.
        _table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        // Without the name row, the group row becomes row 0.
        if (_presenter.IsVisiblePropertyName)
        {
            AddRow(Resources.AlgorithmName, CreateBox(nameof(AlgorithmPropertiesPresenter.Name), 32));
        }
        AddRow(Resources.AlgorithmGroup, CreateBox(nameof(AlgorithmPropertiesPresenter.Group), 8));
        AddRow(Resources.AlgorithmNumber, CreateBox(nameof(AlgorithmPropertiesPresenter.Number), 8));

        var version = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
        // The version boxes sit in a flow panel nested in the table cell, which is why FindBoxes
        // has to search recursively.
        version.Controls.Add(CreateBox(nameof(AlgorithmPropertiesPresenter.MajorVersion), 2, 40));
        version.Controls.Add(new Label { Text = ".", AutoSize = true, Anchor = AnchorStyles.Left });
        version.Controls.Add(CreateBox(nameof(AlgorithmPropertiesPresenter.MinorVersion), 2, 40));
        version.Controls.Add(new Label { Text = ".", AutoSize = true, Anchor = AnchorStyles.Left });
        version.Controls.Add(CreateBox(nameof(AlgorithmPropertiesPresenter.BuildVersion), 2, 40));
        AddRow(Resources.AlgorithmVersion, version);

        Controls.Add(_table);
        // Every property change refreshes the icon of its box, not only a failed check; an empty
        // message clears the icon.
        _presenter.PropertyChanged += (sender, e) => ShowError(e.PropertyName);
    }

    public void OnOk()
    {
        _presenter.OnOk();
    }

    /// <summary>
    /// The presenter's failed checks, one to a line; empty when every field is valid.
    /// </summary>
    public string GetError()
    {
        return _presenter.Error;
    }

    private TextBox CreateBox(string propertyName, int maxLength, int width = 200)
    {
        // Tag carries the bound property name so that ShowError can find the box, and MaxLength
        // limits typing, for example to 2 characters for each version part.
        var box = new TextBox { Width = width, MaxLength = maxLength, Tag = propertyName };
        // OnPropertyChanged pushes every keystroke to the presenter, so its check and the error
        // icon follow the typing instead of waiting for the box to lose focus.
        box.DataBindings.Add(nameof(TextBox.Text), _presenter, propertyName, false, DataSourceUpdateMode.OnPropertyChanged);
        return box;
    }

    private void AddRow(string caption, Control control)
    {
        // The post-increment gives the old count as the new row's index: the first call gets row 0
        // and leaves RowCount at 1.
        var row = _table.RowCount++;
        _table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        _table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
        _table.Controls.Add(control, 1, row);
    }

    private void ShowError(string propertyName)
    {
        foreach (var box in FindBoxes(_table))
        {
            if (Equals(box.Tag, propertyName))
            {
                _errorProvider.SetError(box, _presenter[propertyName]);
            }
        }
    }

    /// <summary>
    /// Depth-first walk over every nested control, so boxes inside panels are found as well as
    /// those placed directly in the table.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<TextBox> FindBoxes(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            if (control is TextBox box)
            {
                yield return box;
            }
            foreach (var inner in FindBoxes(control))
            {
                yield return inner;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The error provider is not among the child controls, so the control's own disposal
            // would not reach it.
            _errorProvider.Dispose();
        }
        base.Dispose(disposing);
    }
}
