/*
 * Checks that the VariableName and VariableType columns exist, and stops the critical chain with
 * one result if either is missing. Otherwise it hands the table to the next critical validator, or
 * returns Success when there is no next validator.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class RamVariableTableColumnsValidator : IVariableTableCriticalValidator
{
    private readonly IVariableTableCriticalValidator _next;

    public RamVariableTableColumnsValidator(IVariableTableCriticalValidator next = null)
    {
        _next = next;
    }

    public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
    {
        var missingColumns = new List<string>();
        if (!dataTable.Columns.Contains("VariableName"))
            missingColumns.Add($"\"{Resources.String56}\"");

        if (!dataTable.Columns.Contains("VariableType"))
            missingColumns.Add($"\"{Resources.VariableType}\"");

        // When both columns are missing, both quoted labels go into one message separated by ", ".
        // The next validator is not called in that case.
        return missingColumns.Any()
            ? new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, [$"{Resources.CsvImport_MissingColumns} {string.Join(", ", missingColumns)}"])
            : _next?.Validate(dataTable, document) ?? ValidationResult.Success;
    }
}
