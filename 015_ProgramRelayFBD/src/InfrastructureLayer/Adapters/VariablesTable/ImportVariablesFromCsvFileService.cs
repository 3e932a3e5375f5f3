/*
 * Imports variables from a CSV file into a document. The file is read into a DataTable, which is
 * checked first by the critical validator and then by the minor validator; only then are rows
 * converted. An array row is followed by its element rows, which are built against that array and
 * filed under its catalog path, and the elements are then sorted by index. Each variable has
 * brackets replaced if it is a standard variable, is added to the document and is linked into a
 * catalog section found or created from its path, all inside a catalog batch operation. Critical
 * errors stop the import with a message; minor ones ask the user whether to go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Helper;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;
using System.Text;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// ImportVariablesFromCsvFileService
    /// </summary>
    internal sealed class ImportVariablesFromCsvFileService<T> where T : BaseVariableInfo
    {
        /// <summary>
        /// Метка списка в диалоге
        /// </summary>
        private const string ListMarker = " • ";

        /// <summary>
        /// Конвертер переменных таблицы переменных в строки csv файла
        /// </summary>
        private readonly CsvToVariablesConverter<T> _converter;

        /// <summary>
        /// Meta type a catalog section must have to be reused; new sections are created with it
        /// too.
        /// </summary>
        private readonly VariableMetaType _variableMetaType;

        /// <summary>
        /// Проверки критичных ошибок в payload'е csv файла
        /// </summary>
        private readonly IVariableTableCriticalValidator _criticalValidator;

        /// <summary>
        /// Проверки не критичных ошибок в payload'е csv файла
        /// </summary>
        private readonly IVariableTableValidator _validator;

        /// <summary>
        /// Source of the lines; ReadFileToDataTable opens, reads and closes it on each import.
        /// </summary>
        private readonly IStructuredTextFileReader _textFileReader;

        private readonly IShowingMessage _showMessageService;

        public ImportVariablesFromCsvFileService(CsvToVariablesConverter<T> converter,
            IVariableTableCriticalValidator criticalValidator, IVariableTableValidator validator,
            VariableMetaType variableMetaType, IStructuredTextFileReader textFileReader,
            IShowingMessage showMessageService)
        {
            _converter = converter;
            _criticalValidator = criticalValidator;
            _validator = validator;
            _variableMetaType = variableMetaType;
            _textFileReader = textFileReader;
            _showMessageService = showMessageService;
        }

        /// <summary>
        /// Returns false when critical validation fails or the user declines to continue after
        /// minor errors; returns true once every row has been added.
        /// </summary>
        public bool TryImportFromCsvFile(DrawingDocument document, string fileName)
        {
            var manager = document.ManagerInfoVariables;

            // If reading throws, this is null, and it is passed to the validators as is.
            var dataTable = ReadFileToDataTable(fileName);
            if (!IsTableWithoutCriticalErrors(document, dataTable))
                return false;
            if (!IsTableWithoutMinorErrors(document, dataTable))
                return false;

            try
            {
                // arrayInfo is the array whose element rows are still being read, decIndex counts
                // the element rows left, and catalogSectionPath is that array's catalog path.
                T arrayInfo = null;
                string catalogSectionPath = null;
                int decIndex = 0;
                var importedVariables = new List<(BaseVariableInfo, string)>();
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    var variable = (arrayInfo == null) ? _converter.CreateVariableFromCsvRow(row) : _converter.CreateArrayElementVariable(row, arrayInfo);
                    row.TryGetValue("CatalogPath", out string csvCatalogPath);
                    // Element rows take the array's catalog path instead of their own column
                    // value.
                    if (arrayInfo != null)
                        csvCatalogPath = catalogSectionPath;
                    importedVariables.Add((variable, csvCatalogPath));

                    // Trace for an array of length 2 followed by a scalar: the array row sets
                    // decIndex to 2, the next two rows are built as elements while it counts down
                    // to 0, which clears arrayInfo, and the fourth row is built as a standalone
                    // variable again. The countdown runs before the array check, so the array row
                    // does not use up a count.
                    if (decIndex > 0)
                    {
                        decIndex--;
                        if (decIndex == 0)
                            arrayInfo =  null;
                    }

                    if (variable is IArrayVariableInfo arrVariable)
                    {
                        arrayInfo = variable;
                        decIndex = arrVariable.ArrayType.GetLength();
                        catalogSectionPath = csvCatalogPath;
                    }
                }

                // Element rows may come in any order in the file; sorting puts them in
                // ElementIndex order right after their array before anything is added.
                OrderArrayElementsByIndex(importedVariables);

                // The batch notification surrounds all catalog linking, and the finally block ends
                // it even if adding a variable throws.
                manager.Catalog.NotifyBatchOperationStarted();

                foreach (var (variable, catalogSectionItemPath) in importedVariables)
                {
                    // Renaming comes before adding, so the document stores the replaced name.
                    ReplaceForbiddenCharactersInVariableName(variable);
                    variable.OwnerUniqueId = document.UniqueId;
                    document.AddVariableDescriptor(variable);
                    // A variable with an empty catalog path is still added to the document but
                    // linked to no section.
                    if (!TryGetOrCreateCatalogSection(manager.Catalog, catalogSectionItemPath, out var section))
                        continue;
                    manager.Catalog.VariableCreateLink(section, variable.UniqueId);
                }
            }
            finally
            {
                manager.Catalog.NotifyBatchOperationEnded();
            }

            return true;
        }
        /// <summary>
        /// Прочитать файл в таблицу данных
        /// </summary>
        /// <param name="fileName">Путь к файлу</param>
        /// <returns>Таблица данных</returns>
        private System.Data.DataTable ReadFileToDataTable(string fileName)
        {
            // Expected layout: the first line holds the column names, the second a line of
            // captions that is skipped, then one line per variable, as the converters' Header and
            // HeaderDescription produce.
            System.Data.DataTable dataTable = new System.Data.DataTable();
            void InitializeColumns()
            {
                if (!_textFileReader.CanRead)
                    return;
                var headers = _textFileReader.ReadFields();
                dataTable.Columns.AddRange(headers.Select(r => new System.Data.DataColumn(r)).ToArray());
            }
            void SkipHeaderDescription()
            {
                if (_textFileReader.CanRead)
                    _textFileReader.ReadFields();
            }
            void ReadRowsData()
            {
                while (_textFileReader.CanRead)
                {
                    var line = _textFileReader.ReadFields();
                    // A line with more fields than there are columns makes Rows.Add throw, and the
                    // catch below turns that into a null result.
                    dataTable.Rows.Add(line);
                }
            }
            try
            {
                _textFileReader.OpenFile(fileName);
                InitializeColumns();
                SkipHeaderDescription();
                ReadRowsData();
            }
            catch
            {
                // Any exception from opening or reading gives null rather than a partly filled
                // table.
                return null;
            }
            finally
            {
                // The reader is closed whether or not reading succeeded.
                _textFileReader.CloseOpenFile();
            }
            return dataTable;
        }

        private bool IsTableWithoutCriticalErrors(DrawingDocument document, System.Data.DataTable dataTable)
        {
            var validationResult = _criticalValidator.Validate(dataTable, document);

            // ValidationResult.Success is null, so this is a null check on the result.
            if (validationResult == System.ComponentModel.DataAnnotations.ValidationResult.Success)
                return true;

            var fullInfoFromTable = new StringBuilder();
            // When the result names members, they are listed one per line under the found heading,
            // and the dialog gets a link that copies this list to the clipboard; otherwise the
            // link handler and its text are passed as null.
            if (validationResult.MemberNames.Any())
            {
                fullInfoFromTable.AppendLine(Resources.CsvImport_Found);
                foreach (var memberName in validationResult.MemberNames)
                    fullInfoFromTable.AppendLine($"{ListMarker} {memberName}");
            }

            // Only an OK button is offered, so the import stops without asking the user.
            _showMessageService.ShowMessage
            (validationResult.ErrorMessage,
                System.Windows.Forms.MessageBoxButtons.OK,
                Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation,
                null,
                fullInfoFromTable.Length > 0
                    ? new CopyToClipboardHyperLinkProcessor(fullInfoFromTable.ToString())
                    : null,
                fullInfoFromTable.Length > 0
                    ? $"<a href='copyToClipboard'><i>{Resources.CsvImport_CopyToBuffer}</i></a>"
                    : null
            );

            return false;
        }

        private bool IsTableWithoutMinorErrors(DrawingDocument document, System.Data.DataTable dataTable)
        {
            var validationResults = _validator.Validate(dataTable, document).ToArray();
            // The table passes when the validator returns nothing or only Success entries.
            if (!validationResults.Any() ||
                validationResults.All(item => item == System.ComponentModel.DataAnnotations.ValidationResult.Success))
            {
                return true;
            }

            // Two texts are built: the dialog shows the error messages followed by the question
            // whether to continue, while the member names go into the text the link copies to the
            // clipboard.
            var stringBuilderWarnings = new StringBuilder();
            var stringBuilderErrors = new StringBuilder();
            stringBuilderWarnings.AppendLine(Resources.CsvImport_Found);
            stringBuilderErrors.AppendLine(Resources.CsvImport_Found);

            foreach (var validationResult in validationResults)
            {
                if (validationResult == System.ComponentModel.DataAnnotations.ValidationResult.Success)
                    continue;
                stringBuilderWarnings.AppendLine($"{ListMarker} {validationResult.ErrorMessage}");
                foreach (var memberName in validationResult.MemberNames)
                    stringBuilderErrors.AppendLine($"{ListMarker} {memberName}");
            }

            stringBuilderWarnings.AppendLine("\n");
            stringBuilderWarnings.AppendLine(Resources.CsvImport_WantToContinue);

            // Only a Yes answer lets the import go on; unlike the critical-error dialog, this one
            // is owned by the main form.
            bool result = _showMessageService.ShowMessage(stringBuilderWarnings.ToString(),
                                                          System.Windows.Forms.MessageBoxButtons.YesNo,
                                                          Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation,
                Program.MainForm,
                new CopyToClipboardHyperLinkProcessor(stringBuilderErrors.ToString()),
                $"<a href='copyToClipboard'><i>{Resources.CsvImport_CopyToBuffer}</i></a>"
            ) == System.Windows.Forms.DialogResult.Yes;

            return result;
        }

        /// <summary>
        /// Сортировать элементы массива, чтобы первым был 0-ой
        /// </summary>
        /// <param name="importedVariables">Импортированные переменные</param>
        private static void OrderArrayElementsByIndex(List<(BaseVariableInfo, string)> importedVariables)
        {
            // Trace with a 3-element array whose element rows hold indexes 2, 0, 1: at the array
            // row i moves to its first element, GetRange takes the 3 rows, they are written back
            // as 0, 1, 2, and i jumps to the last element so the loop's i++ lands on the row after
            // the array.
            for (int i = 0; i < importedVariables.Count; i++)
            {
                if (importedVariables[i].Item1 is Jalmenex.ProgrammableRelay.IArrayVariableInfo arr)
                {
                    i++;

                    // GetRange needs GetLength rows after the array, and the cast needs each of
                    // them to be an array element.
                    var orderedList = importedVariables.GetRange(i, arr.ArrayType.GetLength())
                        .OrderBy(pair => ((Jalmenex.ProgrammableRelay.IArrayElementVariableInfo)pair.Item1).ElementIndex)
                        .ToList();
                    for (int j = 0; j < orderedList.Count; j++)
                        importedVariables[i + j] = orderedList[j];
                    i += orderedList.Count - 1;
                }
            }
        }

        /// <summary>
        /// Заменить запрещенные символы в имени на допустимые
        /// </summary>
        /// <param name="variable">Переменная</param>
        private static void ReplaceForbiddenCharactersInVariableName(BaseVariableInfo variable)
        {
            // Only standard variables are renamed; for example "a[1]" becomes "a{1}".
            bool ShouldRenameVariable() => variable is StandardVariableInfo && (variable.NameVariable.Contains('[') || variable.NameVariable.Contains(']') );

            string ReplaceForbiddenCharacters() => variable.NameVariable.Replace('[', '{').Replace(']', '}');

            if (ShouldRenameVariable())
                variable.NameVariable = ReplaceForbiddenCharacters();
        }

        /// <summary>
        /// Walks a backslash-separated path from the root, reusing at each level a section whose
        /// meta type, name, device and full path match, and otherwise creating it under the
        /// previous level; for "A\B" it looks for "A" at path "A", then "B" at path "A\B". Returns
        /// false only for a null or empty path.
        /// </summary>
        private bool TryGetOrCreateCatalogSection(
            IVariablesCatalog variablesCatalog,
            string catalogSectionUserPath, out VariableCatalogSection catalogSection)
        {
            if (string.IsNullOrEmpty(catalogSectionUserPath))
            {
                catalogSection = null;
                return false;
            }

            VariableCatalogSection parentSection = null;
            // Only a converter that implements IDeviceForCsvSource supplies a device id; for
            // others it is null, and sections are matched and created without one.
            var deviceId = (_converter as IDeviceForCsvSource)?.DeviceId;
            var catalogItemParentPath = string.Empty;
            foreach (var catalogItemName in catalogSectionUserPath.Split('\\'))
            {
                // Builds the full path of the current level, "A" and then "A\B" in the example
                // above, to compare with GetFullPath.
                catalogItemParentPath += string.IsNullOrEmpty(catalogItemParentPath) ? catalogItemName : $"\\{catalogItemName}";

                parentSection = variablesCatalog.GetSections(
                    t =>
                    t.VariableMetaType == _variableMetaType &&
                    t.Name == catalogItemName &&
                    t.DeviceId == deviceId &&
                    t.GetFullPath('\\') == catalogItemParentPath
                ).SingleOrDefault() ??
                (variablesCatalog.TryCreate(catalogItemName, _variableMetaType, deviceId, parentSection, out var created) ? created : null);
            }
            catalogSection = parentSection;
            return true;
        }
    }
}
