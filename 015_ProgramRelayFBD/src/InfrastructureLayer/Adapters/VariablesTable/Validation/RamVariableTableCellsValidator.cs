/*
 * Checks the optional IsRetain and DefaultValue cells of each imported RAM variable row and
 * reports problems without stopping the import. Problems are grouped by column label, where the
 * labels come from Resources, and turned into one result via JoinColumnErrors. That result is
 * yielded before the next validator's results. The method is an iterator, so no row is read until
 * the caller enumerates the results.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class RamVariableTableCellsValidator : BaseVariableTableValidator, IVariableTableValidator
{
    private readonly IVariableTableValidator _next;

    public RamVariableTableCellsValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var columnErrors = new Dictionary<string, List<int>>();

        // The counter is incremented before it is used, so the first data row is reported as row
        // 3. This matches the i + 3 offsets in the other validators.
        var currentRow = 2;
        foreach (var row in dataTable.Rows.Cast<DataRow>())
        {
            currentRow++;

            // Only the exact, case-sensitive texts "Yes" and "No" pass. For example, "yes" or
            // "true" is flagged. The cell is checked only when TryGetValue succeeds.
            if (row.TryGetValue("IsRetain", out var retainValue))
                if (retainValue != "Yes" && retainValue != "No")
                    AddInvalidRowToDictionary(columnErrors, Resources.String346, currentRow);

            if (row.TryGetValue("DefaultValue", out var variableDefaultValue))
            {
                var variableType = UserNameToType(row.GetValue("VariableType"));

                // Long defaults must parse as uint, so negative values are rejected. A Float
                // default such as "1,5" is read as 1.5 in invariant culture. Boolean accepts "0",
                // "1" and the True or False that the export writes. Other types, including arrays,
                // are not checked.
                if (variableType == Jalmenex.ProgrammableRelay.VariableType.Long && !uint.TryParse(variableDefaultValue, out _) ||
                    variableType == Jalmenex.ProgrammableRelay.VariableType.Float &&
                    !float.TryParse(variableDefaultValue.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out _) ||
                    variableType == Jalmenex.ProgrammableRelay.VariableType.Boolean &&
                    variableDefaultValue != "0" && variableDefaultValue != "1" && !bool.TryParse(variableDefaultValue, out _)
                   )
                    AddInvalidRowToDictionary(columnErrors, Resources.String260, currentRow);
            }
        }

        // All bad cells found above go into a single result. The chain then continues either way,
        // because these errors do not block the import.
        if (columnErrors.Count > 0)
            yield return new ValidationResult(Resources.CsvImport_InvalidCellValuesWillBeReplaced,
                JoinColumnErrors(columnErrors));

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
