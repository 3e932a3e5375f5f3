using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.Validation;

internal sealed class NetworkVariableTableCellsValidator : BaseVariableTableValidator, IVariableTableValidator {
    private readonly IVariableTableValidator _next;

    public NetworkVariableTableCellsValidator(IVariableTableValidator next = null) {
        _next = next;
    }

    public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document) {
        Dictionary<string, List<int>> columnsWithError = new();
        // Starting at 2 and incrementing first makes the first data row 3, matching the length
        // validator.
        int num = 2;
        foreach (DataRow item in dataTable.Rows) {
            num++;
            // The type cell is read unconditionally; an unknown type name fails here rather than
            // being reported.
            VariableType variableType = UserNameToType(item.GetValue("VariableType"));
            if (item.TryGetValue("IsRetain", out var value) && value != "Yes" && value != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.String346, num);
            }

            if (item.TryGetValue("Visibility", out var value2) && value2 != "Yes" && value2 != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_Visibility, num);
            }

            if (item.TryGetValue("EditableByNetwork", out var value3) && value3 != "Yes" && value3 != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_EditableByNetwork, num);
            }

            if (item.TryGetValue("ShouldArchive", out var value4) && value4 != "Yes" && value4 != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_Archivable, num);
            }

            // Float variables accept only "Decimal"; any other value, even one valid for integers,
            // is flagged.
            if (item.TryGetValue("DisplayFormat", out var value5) && ((value5 != "Decimal" && value5 != "Hex" && value5 != "Enum" && value5 != "BitMask") || (variableType == VariableType.Float && value5 != "Decimal"))) {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MappingType, num);
            }

            // An Enum format overrides the numeric checks, so Long min and max are not validated
            // for enum rows.
            if (value5 == "Enum") {
                ValidateDefaultEnumValue(item, columnsWithError, num);
            } else if (variableType == VariableType.Long) {
                ValidateMinMaxAndDefaultUintValues(item, columnsWithError, num);
            } else if (variableType == VariableType.Float) {
                ValidateMinMaxAndDefaultRealValues(item, columnsWithError, num);
            }
        }

        if (columnsWithError.Count > 0) {
            yield return new ValidationResult(Resources.CsvImport_InvalidCellValuesWillBeReplaced, JoinColumnErrors(columnsWithError));
        }

        if (_next is null) {
            yield break;
        }

        foreach (ValidationResult item2 in _next.Validate(dataTable, document)) {
            yield return item2;
        }
    }

    /// <summary>
    /// Flags a default that is not an unsigned integer or is greater than the number of enum
    /// labels.
    /// </summary>
    private static void ValidateDefaultEnumValue(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        // A missing label cell counts as zero labels, so only a default of 0 passes.
        int num = (row.TryGetValue("EnumString", out var value) ? value.Split('|').Length : 0);
        if (!row.TryGetValue("DefaultValue", out var value2)) {
            return;
        }

        if (!uint.TryParse(value2, out var result) || result > num) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }

    private static void ValidateMinMaxAndDefaultUintValues(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        // Empty bounds fall back to the full uint range, so only the bounds that are present
        // constrain the default.
        uint result = 0u;
        if (row.TryGetValue("MinValue", out var value) && !string.IsNullOrEmpty(value)) {
            if (uint.TryParse(value, out var result2)) {
                result = result2;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MinimumValue, rowIndex);
            }
        }

        uint result2s = uint.MaxValue;
        if (row.TryGetValue("MaxValue", out var value2) && !string.IsNullOrEmpty(value2)) {
            if (uint.TryParse(value2, out var result4)) {
                result2s = result4;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MaximumValue, rowIndex);
            }
        }

        if (!row.TryGetValue("DefaultValue", out var value3)) {
            return;
        }

        // An unparsable bound is reported but leaves the full-range fallback, so the default is
        // checked only against the bounds that parsed.
        if (!uint.TryParse(value3, out var result3) || result3 < result || result3 > result2s) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }

    private static void ValidateMinMaxAndDefaultRealValues(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        float result = float.MinValue;
        if (row.TryGetValue("MinValue", out var value) && !string.IsNullOrEmpty(value)) {
            // A comma is replaced by a dot and parsed with the invariant culture, so "1,5" and
            // "1.5" both read as 1.5.
            if (float.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float result2)) {
                result = result2;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MinimumValue, rowIndex);
            }
        }

        // A missing upper bound defaults to float.MaxValue, so only bounds that are present limit
        // the default.
        float result2s = float.MaxValue;
        if (row.TryGetValue("MaxValue", out var value2) && !string.IsNullOrEmpty(value2)) {
            if (float.TryParse(value2.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float result4)) {
                result2s = result4;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MaximumValue, rowIndex);
            }
        }

        if (!row.TryGetValue("DefaultValue", out var value3)) {
            return;
        }

        // The default is parsed the same way as the bounds, so the comparison uses the same
        // decimal separator rules.
        if (!float.TryParse(value3.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var result3) || result3 < result || result3 > result2s) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }
}
