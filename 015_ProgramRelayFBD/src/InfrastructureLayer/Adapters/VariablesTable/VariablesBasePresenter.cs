/*
 * Shared presenter logic for variable grid pages. It holds the drawing document, a saved page
 * layout and a name-length service, and leaves loading and saving variables files to subclasses.
 * It sets up grids (column tooltips taken from row-type attributes, the NameVariable column, saved
 * widths), captures layout and selection snapshots, reorders variables, and truncates overlong
 * names, reporting that through ErrorOccurred.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    public abstract class VariablesBasePresenter
    {
        private const string _csvExt = ".csv";

        protected readonly DrawingDocument _document;
        /// <summary>
        /// Saved layout whose (Name, Width) entries SetColumnsWidth applies to a grid.
        /// </summary>
        private readonly VariablesPageConfig _pageConfig;
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

        /// <summary>
        /// Raised with a resource message when ValidateVariableNameLength has shortened a name.
        /// </summary>
        public event Action<string> ErrorOccurred;

        internal DrawingDocument Document => _document;

        protected VariablesBasePresenter(
            DrawingDocument document,
            VariablesPageConfig pageConfig,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _pageConfig = pageConfig ?? throw new ArgumentNullException(nameof(pageConfig));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        internal abstract bool LoadVariablesFromFile(string fileName);

        internal abstract void SaveVariablesToFile();

        /// <summary>
        /// T is the row type whose properties, matched to columns by name, supply the header
        /// tooltips. Each call attaches another CellPainting handler to the grid.
        /// </summary>
        public virtual void InitiliazeDataGrid<T>(NDataGridView dataGrid)
        {
            foreach (var column in dataGrid.Columns.OfType<DataGridViewColumn>())
                column.ToolTipText = GetColumnTooltip<T>(column.Name);

            dataGrid.CellPainting += this.DataGrid_CellPainting;
        }

        /// <summary>
        /// Sets the tooltip of NameVariable cells as they are painted. Header cells, which have
        /// RowIndex -1, are skipped.
        /// </summary>
        private void DataGrid_CellPainting(Object sender, DataGridViewCellPaintingEventArgs e)
        {
            var dataGrid = (DataGridView)sender;
            var index = dataGrid.Columns.Contains("NameVariable") ? dataGrid.Columns["NameVariable"].Index : -1;
            
            if (e.ColumnIndex != index || e.RowIndex < 0)
                return;
            
            var cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            var boundItem = cell.OwningRow.DataBoundItem;

            // The tooltip is the variable name alone, or the name, a newline and the '/'-separated
            // path of the first catalog section whose VariableIds contains the variable's
            // UniqueId. Rows with an empty name keep their current tooltip.
            if (boundItem is VariableInfoBaseDecorator decorator && !string.IsNullOrEmpty(decorator.InfoVariable.NameVariable))
            {
                var section = Document.ManagerInfoVariables.Catalog.GetSections(s =>
                    s.VariableIds is not null && s.VariableIds.Contains(decorator.InfoVariable.UniqueId)).FirstOrDefault();
                cell.ToolTipText = section is null
                  ? decorator.InfoVariable.NameVariable
                  : decorator.InfoVariable.NameVariable + "\n" + section.GetFullPath('/');
            }
        }

        /// <summary>
        /// The column's Name must stay "NameVariable", because DataGrid_CellPainting finds the
        /// column by that string.
        /// </summary>
        internal DataGridViewColumn GetNameVariableColumn(Font font)
        {
            return new DataGridViewWatermarkColumn(font)
            {
                Name = "NameVariable",
                HeaderText = Properties.Resources.String56,
                WatermarkText = Jalmenex.ExternalInterfaces.Properties.Resources.EmptyVariable,
                DataPropertyName = "NameVariable",
                CellTemplate =
                {
                    Style =
                    {
                        Alignment = DataGridViewContentAlignment.MiddleLeft,
                        Padding = new Padding(3, 0, 0, 0)
                    }
                }
            };
        }

        /// <summary>
        /// Returns an empty string when T has no public property named after the column, the
        /// property lacks MyDescriptionAttribute, or its Description is null.
        /// </summary>
        protected string GetColumnTooltip<T>(string columnName)
        {
            var propInfo = typeof(T).GetProperty(columnName);

            if (propInfo == null)
                return string.Empty;

            return Attribute.GetCustomAttribute(propInfo, typeof(MyDescriptionAttribute)) is not MyDescriptionAttribute myAttribute
                ? string.Empty
                : myAttribute.Description ?? string.Empty;
        }

        /// <summary>
        /// Gathers the names of all document variables that start with baseName and passes them
        /// with baseName to GetIndexedNameService, which chooses the indexed name.
        /// </summary>
        internal string GetNextIndexedVariableName(string baseName)
        {
            var names = Document.GetVariableDescriptors(d => d.NameVariable.StartsWith(baseName)).Select(bvi => bvi.NameVariable);
            var service = new GetIndexedNameService();

            return service.Get(names, baseName);
        }

        /// <summary>
        /// ColumnsWidth holds (Name, Width) tuples. For a column with no entry, FirstOrDefault
        /// returns the default tuple with a null Name, so that column keeps its current width.
        /// </summary>
        internal void SetColumnsWidth(DataGridView dataGrid)
        {
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                var pair = _pageConfig.ColumnsWidth
                    .FirstOrDefault(c => c.Name == column.Name);

                if (!string.IsNullOrEmpty(pair.Name))
                    column.Width = pair.Width;
            }
        }

        /// <summary>
        /// Captures every column's current width in grid order, in the same (Name, Width) form that
        /// SetColumnsWidth reads.
        /// </summary>
        internal VariablesPageConfig CreateCurrentPageConfig(DataGridView dataGrid, string pageName)
        {
            var columnWidthsList = dataGrid.Columns
                .OfType<DataGridViewColumn>()
                .Select(c => (c.Name, c.Width)).ToList();

            return new VariablesPageConfig
            {
                PageName = pageName,
                ColumnsWidth = columnWidthsList
            };
        }

        /// <summary>
        /// Stores Guid.Empty as the selection when there is no selected decorator or it has no
        /// InfoVariable.
        /// </summary>
        internal VariablesPageState CreateCurrentPageState(string pageId, VariableInfoBaseDecorator selectedDecorator)
        {
            var decorator = new VariablesPageState
            {
                PageId = pageId,
                SelectedVariableId = selectedDecorator?.InfoVariable?.UniqueId ?? Guid.Empty
            };

            return decorator;
        }

        internal void ChangeVariablePosition(Guid sourceVariableId, Guid targetVariableId)
        {
            _document.ManagerInfoVariables.ChangePosition(sourceVariableId, targetVariableId);
        }

        /// <summary>
        /// Returns false if the dialog is cancelled. The &amp;&amp; short-circuit means
        /// LoadVariablesFromFile runs only after OK, and the using block disposes the dialog
        /// afterwards.
        /// </summary>
        internal bool OpenCsvFileAndLoadVariables()
        {
            var dialog = new OpenFileDialog
            {
                DefaultExt = _csvExt,
                AddExtension = false,
                Filter = @" (.csv)|*.csv"
            };

            using (dialog)
            {
                return dialog.ShowDialog() == DialogResult.OK && LoadVariablesFromFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Names no longer than the service's maximum are left alone. A longer name is replaced in
        /// place by the service's truncated form before the error is raised. For example, with a
        /// maximum of 10, a 12-character name is shortened and ErrorOccurred fires once.
        /// </summary>
        internal void ValidateVariableNameLength(BaseVariableInfo variableInfo)
        {
            if (variableInfo.NameVariable.Length > _truncateNameToMaxLengthService.GetMaxLength())
            {
                var truncatedName = _truncateNameToMaxLengthService.Truncate(variableInfo.NameVariable);
                variableInfo.NameVariable = truncatedName;

                ErrorOccurred?.Invoke(Properties.Resources.VariableNameMustBeLess200Characters);
            }
        }
    }
}
