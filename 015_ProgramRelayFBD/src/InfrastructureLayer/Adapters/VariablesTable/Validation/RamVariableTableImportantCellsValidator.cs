/*
 * Checks that every row has a non-blank VariableName and a recognised VariableType. It records all
 * bad cells by column label and row before returning a single blocking result. Only a table with
 * no such errors reaches the next critical validator.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class RamVariableTableImportantCellsValidator : BaseVariableTableValidator, IVariableTableCriticalValidator
{
    private static readonly string[] SimpleTypes =
    [
        "Boolean",
        "Long",
        "Float"
    ];

    /// <summary>
    /// The built pattern accepts a base type, optional spaces, and then a bracketed list of one or
    /// more digit ranges separated by commas. For example, "Long[0..9]" and "Float [1..2, 0..3]"
    /// both match. Any digit sequences count as bounds.
    /// </summary>
    private static readonly string ArrayTypePattern = 
        "^(" + string.Join("|", SimpleTypes) + ")"
                + @"\s*\[\s*\d+\.\.\d+(\s*,\s*\d+\.\.\d+)*\s*\]$";

    private readonly IVariableTableCriticalValidator _next;

    public RamVariableTableImportantCellsValidator(IVariableTableCriticalValidator next = null)
    {
        _next = next;
    }

    public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
    {
        var columnErrors = new Dictionary<string, List<int>>();

        var currentRow = 2;
        foreach (var row in dataTable.Rows.Cast<DataRow>())
        {
            currentRow++;

            if (string.IsNullOrWhiteSpace(row.GetValue("VariableName")))
                AddInvalidRowToDictionary(columnErrors, Resources.String56, currentRow);

            var rawType = row.GetValue("VariableType");
            // The plain type names are compared case-sensitively, but the array form matches with
            // IgnoreCase. So "boolean [0..1]" passes while "boolean" alone is flagged.
            var isValid = rawType == "Boolean"
                          || rawType == "Long"
                          || rawType == "Float"
                          || Regex.IsMatch(rawType, ArrayTypePattern, RegexOptions.IgnoreCase);

            if (!isValid)
                AddInvalidRowToDictionary(columnErrors, Resources.VariableType, currentRow);
        }

        if (columnErrors.Count > 0)
            return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile,
                JoinColumnErrors(columnErrors));

        return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
    }
}
