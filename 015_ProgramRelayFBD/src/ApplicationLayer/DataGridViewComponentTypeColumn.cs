/*
 * Image column with a fixed width of 30 pixels whose cells are component type icon cells, with
 * automatic sorting so rows can be ordered by this column.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class DataGridViewComponentTypeColumn : DataGridViewImageColumn
    {
        public DataGridViewComponentTypeColumn()
        {
            CellTemplate = new DataGridViewComponentTypeCell();
            SortMode = DataGridViewColumnSortMode.Automatic;
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            Width = 30;
        }
    }
}
