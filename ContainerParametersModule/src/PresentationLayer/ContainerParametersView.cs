/*
 * Shows the presenter's parameters in a three-column table and keeps each table row tied to the
 * parameter at the same index in presenter.Parameters. When the user edits a value cell, the new
 * text goes into that parameter, and the parameter is marked as modified. The Read and Write
 * buttons hand the work to the presenter. After the presenter finishes, the view copies every
 * value and error back into the table. The _showing flag keeps that copy-back from counting as
 * user edits.
 */
using System;
using System.Windows.Forms;
using ContainerParametersModule.ApplicationLayer;
using ContainerParametersModule.Properties;

namespace ContainerParametersModule.PresentationLayer;

/// <summary>
/// The parameters in a table, the value the only column that the user edits, with the buttons
/// that read them from the device and write the changed ones.
/// </summary>
public class ContainerParametersView : UserControl
{
    /// <summary>
    /// Index of the third column added below, the only one the user can edit; OnCellValueChanged
    /// and ShowValues use it.
    /// </summary>
    private const int ValueColumn = 2;

    private readonly ContainerParametersPresenter _presenter;
    private readonly DataGridView _parametersGrid;
    private readonly Button _readButton;
    private readonly Button _writeButton;

    /// <summary>
    /// Set while the table shows the presenter's values, so that they do not count as entered.
    /// </summary>
    private bool _showing;

    public ContainerParametersView(ContainerParametersPresenter presenter)
    {
        _presenter = presenter;
        _parametersGrid = new DataGridView
        {
            Name = "parametersGrid",
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        _parametersGrid.Columns.Add("container", Resources.Container);
        _parametersGrid.Columns.Add("parameter", Resources.Parameter);
        _parametersGrid.Columns.Add("value", Resources.Value);
        // Only the value column stays editable, so only value cells can change a parameter.
        _parametersGrid.Columns[0].ReadOnly = _parametersGrid.Columns[1].ReadOnly = true;
        _readButton = new Button { Name = "readButton", Text = Resources.Read, Dock = DockStyle.Right };
        _writeButton = new Button { Name = "writeButton", Text = Resources.Write, Dock = DockStyle.Right };
        var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
        buttons.Controls.Add(_readButton);
        buttons.Controls.Add(_writeButton);
        Controls.Add(_parametersGrid);
        Controls.Add(buttons);

        // Rows are added in the order of presenter.Parameters, and the user can neither add nor
        // delete rows, so row i stands for Parameters[i].
        foreach (var parameter in presenter.Parameters)
            _parametersGrid.Rows.Add(parameter.ContainerName, parameter.DisplayName, parameter.Value);
        _parametersGrid.CellValueChanged += OnCellValueChanged;
        _readButton.Click += async (_, _) =>
        {
            // Both buttons stay disabled until the presenter's call returns, so a read and a write
            // never run at the same time.
            SetButtonsEnabled(false);
            await _presenter.ReadAsync(this);
            ShowValues();
            SetButtonsEnabled(true);
        };
        _writeButton.Click += async (_, _) =>
        {
            SetButtonsEnabled(false);
            await _presenter.WriteAsync(this);
            ShowValues();
            SetButtonsEnabled(true);
        };
    }

    private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        // Skips changes made by ShowValues, header cells (row index -1) and cells outside the
        // value column.
        if (_showing || e.RowIndex < 0 || e.ColumnIndex != ValueColumn)
            return;
        var parameter = _presenter.Parameters[e.RowIndex];
        // Convert.ToString turns a cleared cell's null into an empty string, so the parameter gets
        // "" rather than null.
        parameter.Value = Convert.ToString(_parametersGrid[e.ColumnIndex, e.RowIndex].Value);
        parameter.IsModified = true;
    }

    private void ShowValues()
    {
        // Set before the loop so that the assignments below do not mark parameters as modified.
        _showing = true;
        for (var i = 0; i < _presenter.Parameters.Count; i++)
        {
            var cell = _parametersGrid[ValueColumn, i];
            cell.Value = _presenter.Parameters[i].Value;
            // An empty ErrorText clears the error mark that an earlier read or write left on the
            // cell.
            cell.ErrorText = _presenter.Parameters[i].Error ?? string.Empty;
        }
        _showing = false;
    }

    private void SetButtonsEnabled(bool enabled)
    {
        _readButton.Enabled = enabled;
        _writeButton.Enabled = enabled;
    }
}
