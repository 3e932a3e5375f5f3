/*
 * Presenter for the table of standard (RAM) variables. It adds CSV import and export, type-column
 * setup, name-uniqueness marking and variable duplication on top of the filterable presenter. The
 * constructor builds two validator chains and gives them to the import service. The grid setup
 * hides the retain and default-value columns when the device has no RAM storage.
 */
using MVP;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Класс реализует дополнительный функции к <see cref="VariablesFilterablePresenter"/> , но только для <see cref="StandardVariableInfo"/>.
    /// </summary>
    public sealed class VariablesPresenter : VariablesFilterablePresenter
    {
        private readonly ImportVariablesFromCsvFileService<BaseVariableInfo> _importVariablesFromCsvFileService;

        private readonly ExportVariablesToCsvService<BaseVariableInfo> _exportVariablesToScvService;

        private readonly ISaveToFileService _saveFileService;

        private readonly IDuplicateVariableService _duplicateVariableService;

        internal VariablesPresenter( DrawingDocument document, VariablesPageConfig pageConfig,
            ISaveToFileService saveFileService,
            IStructuredTextFileReader structuredTextFileReader, IShowingMessage showMessageService,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService,
            IDuplicateVariableService duplicateVariableService) : base(document, pageConfig, truncateNameToMaxLengthService)
        {
            _saveFileService = saveFileService ?? throw new ArgumentNullException(nameof(saveFileService));
            var csvToVariablesConverter = new CsvToRamVariablesConverter(truncateNameToMaxLengthService);
            // Each validator wraps the next one it is given. The innermost array-range validator
            // gets null, which ends the chain. The nesting runs from data existence, through the
            // Ram meta type, columns and important cells, to array ranges.
            var validator = new TableDataExistenceValidator(
                new VariableTableMetaTypeValidator(VariableMetaType.Ram,
                    new RamVariableTableColumnsValidator(
                        new RamVariableTableImportantCellsValidator(
                            new ArrayRangeAtVariableTableValidator(null)
                        ))));

            // A second chain, kept separate from the table-structure chain, checks variable names
            // against the file and the document, cell values, array elements and name length.
            var variableNamesInFileValidator = new VariableNamesInFileValidator(
                new VariableNamesBetweenFileAndDocumentValidator(
                    new RamVariableTableCellsValidator(
                        new ArrayElementsNonCriticalValidator(
                            new VariableNamesValidator(
                                new VariableNamesLengthValidator(
                                    )))
                    )));

            // Both chains and the Ram meta type go to the import service, which uses the CSV
            // converter to turn table rows into variables.
            _importVariablesFromCsvFileService =
                new ImportVariablesFromCsvFileService<BaseVariableInfo>(csvToVariablesConverter, validator,
                    variableNamesInFileValidator, VariableMetaType.Ram, structuredTextFileReader, showMessageService);
            _exportVariablesToScvService =
                new ExportVariablesToCsvService<BaseVariableInfo>(new RamVariableToCsvConverter());
            _duplicateVariableService = duplicateVariableService ??
                                        throw new ArgumentNullException(nameof(duplicateVariableService));
        }

        /// <inheritdoc />
        public override void InitiliazeDataGrid<T>(NDataGridView dataGrid)
        {
            base.InitiliazeDataGrid<BaseRamVariableInfoDecorator>(dataGrid);

            var deviceDescription = _document.DeviceDescription;

            DataGridViewColumn column = dataGrid.Columns["Comment"];
            if (column != null)
            {
                column.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }

            // When the device has RAM storage, the retain and default-value columns are left as
            // the base setup made them. Otherwise both must exist, or ArgumentException names the
            // missing one; then they are hidden and made read-only.
            if (DeviceDescription.ExistTypeStorage(deviceDescription, StorageType.Ram))
            {
                return;
            }

            column = dataGrid.Columns["IsRetain"];
            if (column == null)
            {
                throw new ArgumentException(string.Format(Resources.String539, "IsRetain"));
            }

            column.Visible = false;
            column.ReadOnly = true;

            column = dataGrid.Columns["DefaultValue"];
            if (column == null)
            {
                throw new ArgumentException(string.Format(Resources.String539, "DefaultValue"));
            }

            column.ReadOnly = true;
            column.Visible = false;
        }

        /// <summary>
        /// Builds a combo column from the VariableType members. A member marked BrowsableFloat is
        /// listed only if the device CanFloat, and one marked BrowsableString only if it CanString;
        /// unmarked members are always listed. For example, a device with CanFloat false and
        /// CanString true hides only the float-marked types.
        /// </summary>
        internal DataGridViewComboBoxColumn GetTypeVariableColumn()
        {
            var result = new DataGridViewComboBoxColumn
            {
                Name = "TypeVariable",
                FlatStyle = FlatStyle.Flat,
                HeaderText = Resources.VariableType,
                SortMode = DataGridViewColumnSortMode.Automatic,
            };

            var deviceDescription = _document.DeviceDescription;
            result.DataSource = new List<ComboBoxItem>(
                ComboBoxItem.GetItems<VariableType>(info =>
                {
                    return (!Attribute.IsDefined(info, typeof(BrowsableFloatAttribute)) || deviceDescription.CanFloat)
                           && (!Attribute.IsDefined(info, typeof(BrowsableStringAttribute)) || deviceDescription.CanString);
                }));

            result.ValueMember = "Value";
            result.DisplayMember = "Name";
            result.DataPropertyName = "TypeVariable";

            return result;
        }

        /// <summary>
        /// Evaluated again on every enumeration, so it reflects the document's current variables.
        /// Only StandardVariableInfo entries are kept.
        /// </summary>
        internal IEnumerable<BaseVariableInfo> PagesVariables
            => _document.GetVariableDescriptors().Where(variable => variable is StandardVariableInfo);

        /// <summary>
        /// The default file name joins the document name and two resource strings with underscores.
        /// </summary>
        internal override void SaveVariablesToFile()
        {
            _exportVariablesToScvService.ExportToFile(PagesVariables, _document.ManagerInfoVariables.Catalog,
                $"{_document.Name}_{Resources.DefaultVariables}_{Resources.Variables}", _saveFileService);
        }

        /// <summary>
        /// Returns whether the import service reported success.
        /// </summary>
        internal override bool LoadVariablesFromFile(string fileName)
        {
            return _importVariablesFromCsvFileService.TryImportFromCsvFile(Document, fileName);
        }

        /// <summary>
        /// Uniqueness is checked against all variables in the document, not only the given rows. A
        /// row's name cell gets errorText if its variable is not unique and is cleared otherwise.
        /// Every row's bound item must be a BaseRamVariableInfoDecorator, or the cast throws.
        /// </summary>
        internal void SetVariableNameCellErrorText(IEnumerable<DataGridViewRow> rows,
            string errorText, INameVariableUniquenessService nameVariableUniqueness)
        {

            var nonUnqVariables = nameVariableUniqueness.Check(_document.ManagerInfoVariables.GetVariables())
                .ToHashSet();

            foreach (var row in rows)
            {
                var data = (BaseRamVariableInfoDecorator)row.DataBoundItem;
                row.Cells[BaseViewModel.GetPropertyName(() => data.NameVariable)]
                    .ErrorText = nonUnqVariables.Contains(data.InfoVariable) ? errorText : string.Empty;
            }
        }

        /// <summary>
        /// Runs only when enumerated, and again on each enumeration, each time creating another
        /// copy and marking the document modified. The copy is yielded first. For an array, its
        /// elements, looked up in the document by the copy's UniqueId, follow.
        /// </summary>
        internal IEnumerable<BaseVariableInfo> DuplicateVariable(BaseVariableInfo variableInfo)
        {
            var newName = GetNextIndexedVariableName(variableInfo.NameVariable);
            var copy = _duplicateVariableService.DuplicateVariable(variableInfo, newName);


            // Name length is checked before the document is marked modified and before the copy is
            // returned.
            ValidateVariableNameLength(copy);

            _document.IsModified = true;
            yield return copy;

            if (copy is ArrayVariableInfo arrVariable)
            {
                foreach (var arrElement in _document.ManagerInfoVariables.GetArrayElements(copy.UniqueId)
                             .OfType<ArrayElementVariableInfo>())
                {
                    yield return arrElement;
                }
            }
        }
    }
}
