/*
 * Reports bracket characters that are not allowed in variable names and then passes on the next
 * validator's results. A scalar name may contain no '[' or ']'. For an array-typed row, the rows
 * that follow are treated as its element rows. Each element row may contain at most one '[' and at
 * most one ']'.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

internal sealed class VariableNamesValidator : BaseVariableTableValidator, IVariableTableValidator
{
    private readonly IVariableTableValidator _next;


    public VariableNamesValidator(IVariableTableValidator next = null)
    {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
    {
        var serverBracets = new List<int>();
        for (var i = 0; i < dataTable.Rows.Count; i++)
        {
            var name = dataTable.Rows[i].GetValue("VariableName");
            if (VariableNameContainsBrackets(name))
                serverBracets.Add(i + 3);

            var type = dataTable.Rows[i].GetValue("VariableType");
            if (UserNameToType(type) == Jalmenex.ProgrammableRelay.VariableType.Array)
            {
                var arrayType = ParseArrayType(type);
                // The element count comes from the parsed array type. The second bound stops the
                // scan at the end of the table, so a truncated array near the last row is not
                // indexed past Rows.Count.
                for (var j = 0; j < arrayType.GetLength() && i + j + 1 < dataTable.Rows.Count; j++)
                {
                    var elementIndex = i + j + 1;
                    var elementName = dataTable.Rows[elementIndex].GetValue("VariableName");
                    if (ElementNameContainsBrackets(elementName))
                        serverBracets.Add(elementIndex + 3);
                }

                // Adding the element count, plus the loop's own i++, moves i to the first row
                // after the elements. For example, with i = 0 and GetLength returning 3, the next
                // row checked as a variable is 4.
                i += arrayType.GetLength();
            }
        }

        if (serverBracets.Count > 0)
            yield return new ValidationResult(Resources.CsvImport_BracketsInVariableNames,
                [string.Format(Resources.CsvImport_BracketsInVariableNamesAtRows, GroupConsecutiveNumbers(serverBracets))]);

        if (_next is not null)
            foreach (var error in _next.Validate(dataTable, document))
                yield return error;
    }

    internal static bool VariableNameContainsBrackets(string variableName)
    {
        return variableName.Contains('[') || variableName.Contains("]");
    }

    internal static bool ElementNameContainsBrackets(string elementName)
    {
        // "A[1]" passes, while "A[1][2]" is flagged because it has two '[' characters.
        return elementName.Count(item => item == '[') > 1 || elementName.Count(item => item == ']') > 1;
    }
}
