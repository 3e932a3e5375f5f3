/*
 * Shows a drop-down of suggestions for one named row of a property grid. When that row is selected
 * or its value changes, the values from the value source that contain the row's text are listed,
 * and a clicked suggestion is written into the row through its property descriptor.
 * SubscribeToRowByMemberDescriptorName must be called first, since it sets the grid and the member
 * name that ShowHints checks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Offers, under a row of a property grid, the known values that hold the text of the row; a
    /// value picked from the list goes into the row.
    /// </summary>
    internal sealed class PropertyGridSuggestComponent
    {
        private readonly int _suggestCount;
        private readonly IValueSource _valueSource;
        private readonly ListBox _hints;
        private readonly ToolStripDropDown _dropDown;
        private PropertyGrid _grid;
        private string _memberName;

        public PropertyGridSuggestComponent(int suggestCount, IValueSource valueSource)
        {
            _suggestCount = suggestCount;
            _valueSource = valueSource ?? throw new ArgumentNullException(nameof(valueSource));
            _hints = new ListBox { IntegralHeight = true, BorderStyle = BorderStyle.None };
            _hints.Click += (_, _) => PickHint();
            _dropDown = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty };
            _dropDown.Items.Add(new ToolStripControlHost(_hints) { Padding = Padding.Empty, AutoSize = false });
        }

        /// <summary>
        /// Hints show whenever the row of the named member is selected or its value changes.
        /// </summary>
        public void SubscribeToRowByMemberDescriptorName(string memberName, PropertyGrid grid)
        {
            _memberName = memberName;
            _grid = grid ?? throw new ArgumentNullException(nameof(grid));
            _grid.SelectedGridItemChanged += (_, _) => ShowHints();
            _grid.PropertyValueChanged += (_, _) => ShowHints();
        }

        public void HideHints() => _dropDown.Close();

        private void ShowHints()
        {
            var item = _grid.SelectedGridItem;
            // Any other row, or no selected row at all, closes an open list.
            if (item?.PropertyDescriptor?.Name != _memberName)
            {
                HideHints();
                return;
            }

            var text = item.Value?.ToString() ?? string.Empty;
            // The match is a case-insensitive substring test that leaves out empty values and the
            // exact current text, keeping at most _suggestCount of them. For example, "mot" over
            // "Motor1", "pump" and "mot" gives only "Motor1". An empty row matches every non-empty
            // value, since every string contains the empty one.
            var hints = _valueSource.GetAll()
                .Where(value => !string.IsNullOrEmpty(value) && value != text
                    && value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Take(_suggestCount)
                .ToArray();
            if (hints.Length == 0)
            {
                HideHints();
                return;
            }

            _hints.Items.Clear();
            _hints.Items.AddRange(hints);
            // The list is half the grid wide and one item taller than the hints: three hints of 13
            // pixels make it 52 pixels high.
            _hints.Size = new System.Drawing.Size(_grid.Width / 2, _hints.ItemHeight * (hints.Length + 1));
            // The host item is not auto-sized, so it is given the list's size by hand.
            _dropDown.Items[0].Size = _hints.Size;
            _dropDown.Show(_grid, new System.Drawing.Point(_grid.Width / 2, _grid.Height / 2));
        }

        private void PickHint()
        {
            var item = _grid.SelectedGridItem;
            if (_hints.SelectedItem is string hint && item?.PropertyDescriptor != null)
            {
                // The value is written on the grid's selected object through the row's descriptor,
                // and Refresh makes the grid show it.
                item.PropertyDescriptor.SetValue(_grid.SelectedObject, hint);
                _grid.Refresh();
            }
            HideHints();
        }
    }
}
