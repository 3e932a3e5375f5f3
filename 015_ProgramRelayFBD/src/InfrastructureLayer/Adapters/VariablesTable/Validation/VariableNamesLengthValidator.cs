/*
 * Reports rows whose VariableName is longer than 200 characters in one non-blocking result, then
 * passes on the next validator's results. A name of exactly 200 characters passes.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal class VariableNamesLengthValidator : BaseVariableTableValidator, IVariableTableValidator
{
    private const int MaxNameLength = 200;
    private readonly IVariableTableValidator _next;


    internal VariableNamesLengthValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var serverLengths = new List<int>();
        // Index i maps to the reported row number i + 3, the same numbering the other validators
        // use. For example, the first row is reported as row 3.
        for (var i = 0; i < dataTable.Rows.Count; i++)
            if (dataTable.Rows[i].GetValue("VariableName").Length > MaxNameLength)
                serverLengths.Add(i + 3);

        if (serverLengths.Count > 0)
            yield return new ValidationResult(Resources.CsvImport_VariableNameCharacterLimitExceeded,
                [string.Format(Resources.CsvImport_VariableNameCharacterLimitExceededAtRows,
                    GroupConsecutiveNumbers(serverLengths))]);

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
