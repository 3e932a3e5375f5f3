/*
 * Highlights grid cells whose text contains a filter string. Callers register which columns take
 * part and set the filter text; the grid's cell-painting handler then calls OnCellPainting for
 * every cell. Cells in other columns, and every cell while the filter is empty, are left as they
 * are. The match ignores case: with filter "rel", a cell showing "Relay1" gets the palette's
 * highlight background.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Color = System.Drawing.Color;

namespace ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;

public class ComponentDataGridBehaviour : IDataGridViewCellHighlightBehaviour
{
    /// <summary>
    /// Column indexes that take part in filtering, with no repeats.
    /// </summary>
    private readonly List<int> _columnIds;
    private string _filterText;

    public ComponentDataGridBehaviour()
    {
        _columnIds = new List<int>();
        _filterText = string.Empty;
    }

    /// <summary>
    /// Adding an index that is already registered does nothing.
    /// </summary>
    public void AddFilteringColumnIndex(int index)
    {
        if (!_columnIds.Contains(index))
            _columnIds.Add(index);
    }

    public void RemoveFilteringColumnIndex(int index)
    {
        if (_columnIds.Contains(index))
            _columnIds.Remove(index);
    }

    /// <summary>
    /// Takes effect on the next repaint, since OnCellPainting reads this field each time.
    /// </summary>
    public void UpdateText(string textFilter)
    {
        _filterText = textFilter;
    }

    public void OnCellPainting(System.Windows.Forms.DataGridViewCellPaintingEventArgs e, NPalette dataGridPalette)
    {
        if (_columnIds.Contains(e.ColumnIndex) == false)
            return;

        if (!string.IsNullOrEmpty(_filterText))
        {
            var currentField = e.Value?.ToString();

            // A null cell value is never highlighted. Both sides are lowered with the invariant
            // culture, so "RELAY" and "relay" match.
            if (currentField != null && currentField.ToLowerInvariant().Contains(_filterText.ToLowerInvariant()))
            {
                e.CellStyle.BackColor = dataGridPalette.ColorTable.Highlight;
            }
        }
    }
}
