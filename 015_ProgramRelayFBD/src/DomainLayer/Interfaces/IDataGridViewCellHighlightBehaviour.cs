/*
 * Highlights filter text in grid cells. Columns are added to or removed from the filtered set by
 * index, UpdateText sets the text, and OnCellPainting applies it using a palette.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IDataGridViewCellHighlightBehaviour
{
    void AddFilteringColumnIndex(int index);
    void RemoveFilteringColumnIndex(int index);
    void UpdateText(string textFilter);
    void OnCellPainting(DataGridViewCellPaintingEventArgs e, NPalette dataGridPalette);
}
