/*
 * Counts register overlaps between the file and the document's network variables, where a Float
 * takes its register and the next one. It checks both directions and yields one non-blocking
 * result with the sum, then passes on the next validator's results. Exact register matches are
 * left to the register duplicate check.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariablesRegistersIntersectionValidator : BaseVariableTableValidator, IVariableTableValidator
{
    private readonly IVariableTableValidator _next;

    public VariablesRegistersIntersectionValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var projectVariables = document.ManagerInfoVariables.GetVariables().OfType<NetworkVariableInfo>().ToList();
        var importedVariables = dataTable.AsEnumerable().Select(row => (Type: UserNameToType(row.GetValue("VariableType")),
                                             Register: Convert.ToUInt32(row.GetValue("Register")))).ToList();

        // A project Float at register 100 conflicts with any imported row at register 101.
        var duplicatesCount = projectVariables.Count(variable => variable.TypeVariable == VariableType.Float &&
                                                                 importedVariables.Any(item => item.Register == variable.AddressRegister + 1));

        // The reverse case: an imported Float at register 100 conflicts with a project variable at
        // register 101. An overlap can be counted once from each side.
        var additionalDuplicatesCount = importedVariables.Count(item => item.Type == VariableType.Float && 
                                                                        projectVariables.Any(variable => variable.AddressRegister == item.Register + 1));

        if (duplicatesCount > 0 || additionalDuplicatesCount > 0)
            yield return new ValidationResult(
                Resources.CsvImport_RegisterIntersectionsBetweenFileAndTable,
                [string.Format(Resources.CsvImport_RegisterIntersectionsBetweenFileAndTableWithCount, duplicatesCount + additionalDuplicatesCount)]);

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
