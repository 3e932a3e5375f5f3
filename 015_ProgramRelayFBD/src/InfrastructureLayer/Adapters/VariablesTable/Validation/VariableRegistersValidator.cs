/*
 * Counts the distinct registers in the file that are already used by one of the document's network
 * variables. If any are, it yields one non-blocking result with that count, then passes on the
 * next validator's results.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariableRegistersValidator : IVariableTableValidator
{
    private readonly IVariableTableValidator _next;

    public VariableRegistersValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var projectTable = document.ManagerInfoVariables.GetVariables().OfType<NetworkVariableInfo>().ToList();
        // Each Register cell is converted with Convert.ToUInt32, so a non-numeric cell throws when
        // the results are enumerated. Distinct makes a register repeated within the file count
        // once.
        var duplicatesCount = dataTable.AsEnumerable().Select(row => Convert.ToUInt32(row.GetValue("Register")))
                                       .Distinct()
                                       .Count(register => projectTable.Any(variable => variable.AddressRegister == register));

        if (duplicatesCount > 0)
            yield return new ValidationResult(
                Resources.CsvImport_RegisterDuplicatesBetweenFileAndTable,
                [string.Format(Resources.CsvImport_RegisterDuplicatesBetweenFileAndTableWithCount, duplicatesCount)]);

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
