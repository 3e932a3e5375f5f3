/*
 * Shows a two-column grid of block properties: the old display name is read-only and the new one
 * can be edited. The grid is bound to a list of the same Item objects it is given, so edits land
 * on those objects. Each item marks itself as modified only when its new name actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Выпадающий список свойств блока, в котором меняют их отображаемые имена.
    /// </summary>
    public class ListPropertiesControl : UserControl
    {
        /// <summary>
        /// Свойство блока с его прежним и новым отображаемым именем.
        /// </summary>
        [Serializable]
        public class Item
        {
            /// <summary>
            /// This is a backing field, so the setter can compare the old and new values before it
            /// flags a change.
            /// </summary>
            private string _newDisplayName;

            public Item(string name, string oldDisplayName, string newDisplayName)
            {
                Name = name;
                OldDisplayName = oldDisplayName;
                _newDisplayName = newDisplayName;
            }

            public string Name { get; }

            public string OldDisplayName { get; }

            public string NewDisplayName
            {
                get => _newDisplayName;
                set
                {
                    // Assigning the same name leaves IsModified untouched. Once set, the flag
                    // stays true because nothing here resets it. Being NonSerialized, it comes
                    // back false after deserialization.
                    if (_newDisplayName == value)
                        return;
                    _newDisplayName = value;
                    IsModified = true;
                }
            }

            /// <summary>
            /// Признак, что имя меняли в списке.
            /// </summary>
            [field: NonSerialized]
            public bool IsModified { get; private set; }
        }

        public ListPropertiesControl(IEnumerable<Item> items)
        {
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            // Header texts are the literal property names, OldDisplayName and NewDisplayName.
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(Item.OldDisplayName), HeaderText = nameof(Item.OldDisplayName), ReadOnly = true });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(Item.NewDisplayName), HeaderText = nameof(Item.NewDisplayName) });
            // With auto generation off, only the two declared columns appear. Name and IsModified
            // get no columns of their own.
            grid.AutoGenerateColumns = false;
            // ToList gives the grid an IList to bind to. Rows cannot be added or deleted, so the
            // list's length never changes.
            grid.DataSource = items.ToList();
            Controls.Add(grid);
        }
    }
}
