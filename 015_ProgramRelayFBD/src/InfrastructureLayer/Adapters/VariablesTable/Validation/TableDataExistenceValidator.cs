/*
 * Stops the critical chain with a "cannot open file" result when the table is null or has no rows,
 * and otherwise defers to the next validator or Success. The other validators in these files use
 * dataTable without a null check.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class TableDataExistenceValidator : IVariableTableCriticalValidator
{
    private readonly IVariableTableCriticalValidator _next;

    public TableDataExistenceValidator(IVariableTableCriticalValidator next = null)
    {
        _next = next;
    }

    public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
    {
        return dataTable is null || dataTable.Rows.Count == 0
            ? new ValidationResult(Resources.CsvImport_CannotOpenFile)
            : _next?.Validate(dataTable, document) ?? ValidationResult.Success;
    }
}
