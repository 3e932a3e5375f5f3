/*
 * Flags rows of an imported variables table whose parameter name or parameter path is longer than
 * 200 characters. All offenders are reported in one result grouped by column caption. The table is
 * then passed to the next validator in the chain, whose results follow this one's.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.Validation;

internal sealed class MappingParameterLengthValidator : BaseVariableTableValidator, IVariableTableValidator {

    /// <summary>
    /// The same limit applies to both ParameterName and ParameterPath.
    /// </summary>
    const int MaxLength = 200;

    private readonly IVariableTableValidator _next;

    public MappingParameterLengthValidator(IVariableTableValidator next = null) {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document) {
        var columnsWithError = new Dictionary<string, List<int>>();
        for (var i = 0; i < dataTable.Rows.Count; i++) {
            var row = dataTable.Rows[i];
            // Zero-based index 0 is reported as row 3, the same numbering the cells validator
            // uses.
            var rowIndex = i + 3;

            if (row.TryGetValue("ParameterName", out string parameterName) && parameterName.Length > MaxLength) {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_ParameterName, rowIndex);
            }

            if (row.TryGetValue("ParameterPath", out string parameterPath) && parameterPath.Length > MaxLength) {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MappingParameterPath, rowIndex);
            }
        }

        // Failing rows from both columns are folded into a single result keyed by column caption.
        if (columnsWithError.Count > 0) {
            yield return new ValidationResult(
                Resources.VariableParameterNameMustBeLess200Characters,
                JoinColumnErrors(columnsWithError)
            );
        }

        // As an iterator, nothing runs until the caller enumerates. A validator without a next
        // ends the chain.
        if (_next == null) {
            yield break;
        }

        foreach (var validationResult in _next.Validate(dataTable, document)) {
            yield return validationResult;
        }
    }
}
