/*
 * Finds variable names that appear more than once inside the imported file. It reports each such
 * name with the rows where it occurs, all in one non-blocking result, then passes on the next
 * validator's results. Names match with the dictionary's default, case-sensitive string
 * comparison.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariableNamesInFileValidator : BaseVariableTableValidator, IVariableTableValidator
{
    private readonly IVariableTableValidator _next;

    public VariableNamesInFileValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var columnErrors = new Dictionary<string, List<int>>();

        var currentRow = 2;
        foreach (var row in dataTable.AsEnumerable())
        {
            currentRow++;
            var variableName = row.GetValue("VariableName");
            // Every row is recorded under its own name, so the dictionary maps each name to all
            // the rows that use it.
            AddInvalidRowToDictionary(columnErrors, variableName, currentRow);
        }

        var columnErrorsFormatted = new List<string>();
        foreach (var keyValuePair in columnErrors)
        {
            // Names seen on only one row are skipped. For example, "Pump" on rows 3 and 7 becomes
            // " Pump", then the in-rows text, then the grouped rows. Entries are joined with ";"
            // and each entry starts with a space.
            if (keyValuePair.Value.Count < 2)
                continue;

            var rowsDescription = BaseVariableTableValidator.GroupConsecutiveNumbers(keyValuePair.Value);
            columnErrorsFormatted.Add($" {keyValuePair.Key} {Resources.CsvImport_InRows} {rowsDescription}");
        }

        if (columnErrorsFormatted.Count > 0)
        {
            var errors = string.Join(";", columnErrorsFormatted);
            yield return new ValidationResult(
                Resources.CsvImport_CsvNameValueDublicates,
                [Resources.CsvImport_CsvNameValueDublicates + ":" + errors]);
        }

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
