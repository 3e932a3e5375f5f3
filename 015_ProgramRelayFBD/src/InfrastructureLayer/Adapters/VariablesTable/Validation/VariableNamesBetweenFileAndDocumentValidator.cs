/*
 * Counts how many distinct variable names in the file already exist in the open document, among
 * its RAM variables and its network variables. If any exist, it yields one result with that count.
 * It then passes on the next validator's results. The name comparison is an exact, case-sensitive
 * string match.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal class
    VariableNamesBetweenFileAndDocumentValidator : IVariableTableValidator
{
    private readonly IVariableTableValidator _next;

    public VariableNamesBetweenFileAndDocumentValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        // Network variables are taken from all variables by their interface, then cast to
        // BaseVariableInfo so they can be unioned with the RAM set.
        var variablesFromProject = document.ManagerInfoVariables.GetVariables(variable => variable.MetaType == VariableMetaType.Ram)
                                           .Union(document.ManagerInfoVariables.GetVariables().OfType<Jalmenex.ExternalInterfaces.Interfaces.INetworkVariableInfo>()
                                                          .OfType<BaseVariableInfo>())
                                           .ToArray();

        // Distinct makes a name repeated within the file count once. For example, "Pump" on rows 3
        // and 5, both already in the project, adds 1.
        var duplicatesCount = dataTable.AsEnumerable().Select(row => row.GetValue("VariableName"))
                                       .Distinct()
                                       .Count(variableName => variablesFromProject.Any(variable =>
                                           variable.NameVariable == variableName));

        if (duplicatesCount > 0)
            yield return new ValidationResult(
                Resources.CsvImport_VariableNamesDuplicatesBetweenFileAndTable,
                [string.Format(Resources.CsvImport_VariableNamesDuplicatesBetweenFileAndTableWithCount, duplicatesCount)]);

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }
}
