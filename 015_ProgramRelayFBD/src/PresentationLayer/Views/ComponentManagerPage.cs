/*
 * Base tab of the component manager: a text box and a type list on top feed the presenter's
 * filters, and a grid shows the presenter's ManagerComponents with a check column. A bottom panel
 * holds the buttons that subclasses add through AddButton. Filter text is also passed to the grid
 * behaviour, which takes part in cell painting. The buttons are enabled or disabled together as
 * the presenter's IsReadyToInstalling changes, and subclasses learn of the current row through
 * OnSelectedComponentChanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.General.Interfaces;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Вкладка менеджера компонентов: фильтр по тексту и типу, таблица компонентов с отметками и
    /// кнопки действий, доступные, пока не идёт установка.
    /// </summary>
    public abstract class ComponentManagerPage<T> : UserControl where T : class, IComponentDescription
    {
        private readonly ComponentManagerBasePresenter<T> _presenter;
        private readonly ComponentDataGridBehaviour _behaviour;
        private readonly DataGridView _grid;
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, FlowDirection = FlowDirection.RightToLeft };
        private readonly NPalette _palette = new NPalette();

        protected ComponentManagerPage(ComponentManagerBasePresenter<T> presenter, DataGridViewColumnHeaderCell headerCell,
            ComponentDataGridBehaviour behaviour)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));

            // Bound on every keystroke, so the presenter's text filter follows the typing.
            var textFilter = new TextBox { Dock = DockStyle.Fill };
            textFilter.DataBindings.Add(nameof(TextBox.Text), _presenter, nameof(_presenter.TextFilter), false,
                DataSourceUpdateMode.OnPropertyChanged);
            var typeFilter = new ComboBox { Dock = DockStyle.Right, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            typeFilter.Items.AddRange(_presenter.ComponentNames.Cast<object>().ToArray());
            // Set before the handler is attached, so showing the presenter's initial filter does
            // not write it back.
            typeFilter.SelectedItem = _presenter.TypeFilter;
            typeFilter.SelectedIndexChanged += (_, _) => _presenter.TypeFilter = (string)typeFilter.SelectedItem;
            var filters = new Panel { Dock = DockStyle.Top, Height = 24 };
            filters.Controls.Add(textFilter);
            // The text box is added first so that it is docked last and fills whatever the type
            // list, docked right, leaves.
            filters.Controls.Add(typeFilter);

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            // Only this check column can be edited; every other column is read-only.
            _grid.Columns.Add(new DataGridViewCheckBoxColumn
            {
                DataPropertyName = nameof(IComponentDescription.IsSelected), HeaderCell = headerCell, Width = 30
            });
            _grid.Columns.Add(new DataGridViewComponentTypeColumn { DataPropertyName = nameof(IComponentDescription.Type), ReadOnly = true });
            // Columns.Add returns the new column's index, which is what the behaviour is given for
            // filtering: 2 for the name and 3 for the description.
            var nameColumn = _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = nameof(IComponentDescription.Name), HeaderText = "Имя", ReadOnly = true, Width = 150
            });
            var descriptionColumn = _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = nameof(IComponentDescription.Description), HeaderText = "Описание", ReadOnly = true,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            });
            // Three-state, so the presence of a component in the project can show as checked,
            // unchecked or indeterminate.
            _grid.Columns.Add(new DataGridViewCheckBoxColumn
            {
                DataPropertyName = nameof(IComponentDescription.InProjectState), HeaderText = "В проекте", ThreeState = true,
                ReadOnly = true, Width = 70
            });
            _behaviour.AddFilteringColumnIndex(nameColumn);
            _behaviour.AddFilteringColumnIndex(descriptionColumn);
            _grid.DataSource = _presenter.ManagerComponents;
            // The presenter adds a batch of components silently and then tells of their categories:
            // the grid shows the list anew.
            _presenter.CategoriesChanging += _ => _presenter.ManagerComponents.ResetBindings();
            // Every cell paint goes through the behaviour with the page's palette.
            _grid.CellPainting += (_, e) => _behaviour.OnCellPainting(e, _palette);
            // A check box cell stays dirty until it leaves edit mode; committing at once pushes a
            // click to IsSelected immediately.
            _grid.CurrentCellDirtyStateChanged += (_, _) => _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // CurrentRow is null when the grid has no current row, which hands subclasses a null
            // component.
            _grid.SelectionChanged += (_, _) => OnSelectedComponentChanged(_grid.CurrentRow?.DataBoundItem as T);
            _presenter.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(_presenter.TextFilter))
                {
                    _behaviour.UpdateText(_presenter.TextFilter);
                    // The grid is repainted so that the behaviour's new text shows in the cells
                    // without rebinding the data.
                    _grid.Invalidate();
                }
                else if (e.PropertyName == nameof(_presenter.IsReadyToInstalling))
                {
                    // One switch for every button in the panel.
                    _buttons.Enabled = _presenter.IsReadyToInstalling;
                }
            };

            // The order of adding sets docking: the grid, added first, docks last and fills what
            // the top filters and bottom buttons leave.
            Controls.Add(_grid);
            Controls.Add(filters);
            Controls.Add(_buttons);
        }

        protected void AddButton(string text, Action onClick)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (_, _) => onClick();
            _buttons.Controls.Add(button);
        }

        protected abstract void OnSelectedComponentChanged(T component);
    }
}
