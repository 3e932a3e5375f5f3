/*
 * Looks for register overlaps inside the imported file itself. A Float row is treated as taking
 * its register and the next one. All overlapping row pairs go into one blocking result. Otherwise
 * it continues to the next critical validator, or returns Success when there is none.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariablesRegistersIntersectionInFileValidator : BaseVariableTableValidator, IVariableTableCriticalValidator
{
    private readonly IVariableTableCriticalValidator _next;

    public VariablesRegistersIntersectionInFileValidator(IVariableTableCriticalValidator next = null)
    {
        _next = next;
    }

    public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
    {
        var intersections = new List<(int Previous, int Current)>();
        (DataRow Row, int Register, int RowIndex) previousVariable = (null, 0, 0);

        // Rows keep their file row number (i + 3) while being sorted by register. OrderBy is
        // stable, so rows with equal registers stay in file order.
        foreach (var (row, register, rowIndex) in dataTable.AsEnumerable().ToList()
                                                           .Select((row, i) =>
                                                           (row, Register: Convert.ToInt32(row.GetValue("Register")), RowIndex: i + 3))
                                                           .OrderBy(pair => pair.Register))
        {
            if (previousVariable.Row is null)
            {
                previousVariable = (row, register, rowIndex);
                continue;
            }

            var variableType = UserNameToType(previousVariable.Row.GetValue("VariableType"));
            // Only the lower-register row's type matters. For example, a Float at register 10 on
            // row 3 followed by any variable at register 11 on row 4 gives 11 - 10 = 1 < 2, so (4,
            // 3) is recorded. The message then prints "4", the and-text, and "3".
            if (variableType == Jalmenex.ProgrammableRelay.VariableType.Float && register - previousVariable.Register < 2)
                intersections.Add((rowIndex, previousVariable.RowIndex));

            previousVariable = (row, register, rowIndex);
        }

        if (intersections.Count > 0)
        {
            var intersectionsDescription = string.Join("; ", intersections.Select(pair =>
                $"{pair.Previous} {Resources.CsvImport_And} {pair.Current}"));

            return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile,
                [Resources.CsvImport_RegistersIntersection + ": " + intersectionsDescription]);
        }

        return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
    }
}
