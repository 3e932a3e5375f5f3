/*
 * Requires a MetaType column. Every row's value must name the meta type this validator was built
 * with. If the column is missing or any row fails, the critical chain stops there. Otherwise it
 * continues to the next validator, or returns Success when there is no next validator.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariableTableMetaTypeValidator : IVariableTableCriticalValidator
{
    private readonly IVariableTableCriticalValidator _next;
    private readonly VariableMetaType _variableMetaType;

    public VariableTableMetaTypeValidator(VariableMetaType variableMetaType, IVariableTableCriticalValidator next = null)
    {
        _variableMetaType = variableMetaType;
        _next = next;
    }

    public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
    {
        if (!dataTable.Columns.Contains("MetaType"))
            return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile,
                        [string.Format(Resources.CsvImport_MissingColumn, Resources.VariableTable_MetaTypeName)]);

        // Returns on the first row that fails to parse or has a different meta type. Later rows
        // are not examined after that.
        foreach (var userNameMetaType in dataTable.Rows.Cast<DataRow>().Select(x => x.GetValue("MetaType")))
            if (!TryConvertUserNameToVariableMetaType(userNameMetaType, out var metaType)
                || metaType != _variableMetaType)
                return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile,
                    [string.Format(Resources.CsvImport_InvalidDataInColumn, Resources.VariableTable_MetaTypeName)]);

        return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
    }

    private static bool TryConvertUserNameToVariableMetaType(string userNameMetaType, out VariableMetaType metaType)
    {
        // Enum.TryParse with ignoreCase accepts any letter case of the enum names, and also
        // numeric text.
        return Enum.TryParse(userNameMetaType, true, out metaType);
    }
}
