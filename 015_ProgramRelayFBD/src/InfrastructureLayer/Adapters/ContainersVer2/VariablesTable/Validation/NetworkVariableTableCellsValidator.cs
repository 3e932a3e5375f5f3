/*
 * Checks the cells of an imported network variables table. It reports unusable values in one
 * result, grouped by column caption, whose message says those values will be replaced. For each
 * row it checks the Yes/No columns and the display format. The default value is checked against
 * its type, its limits or its enum labels. Columns absent from a row are not errors, matching the
 * fallbacks the import applies. After this validator's own result, the next validator in the chain
 * adds its results.
 */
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
        // Starts at 2 and is incremented before each row, so the first data row is reported as row
        // 3.
        int rowNumber = 2;
        foreach (DataRow item in dataTable.Rows) {
            rowNumber++;
            VariableType variableType = UserNameToType(item.GetValue("VariableType"));
            // A present cell must be exactly "Yes" or "No"; the comparison is case-sensitive, so
            // "yes" is flagged.
            if (item.TryGetValue("IsRetain", out var isRetain) && isRetain != "Yes" && isRetain != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.String346, rowNumber);
            }

            if (item.TryGetValue("Visibility", out var visibility) && visibility != "Yes" && visibility != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_Visibility, rowNumber);
            }

            if (item.TryGetValue("EditableByNetwork", out var editableByNetwork) && editableByNetwork != "Yes" && editableByNetwork != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_EditableByNetwork, rowNumber);
            }

            if (item.TryGetValue("ShouldArchive", out var shouldArchive) && shouldArchive != "Yes" && shouldArchive != "No") {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_Archivable, rowNumber);
            }

            // Flags text outside the four known formats, and for Float anything but Decimal, since
            // the importer always maps Float to Decimal.
            if (item.TryGetValue("DisplayFormat", out var displayFormat) && ((displayFormat != "Decimal" && displayFormat != "Hex" && displayFormat != "Enum" && displayFormat != "BitMask") || (variableType == VariableType.Float && displayFormat != "Decimal"))) {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MappingType, rowNumber);
            }

            // The Enum check takes priority over the type checks. Besides Enum, only Long and
            // Float types reach a value check here.
            if (displayFormat == "Enum") {
                ValidateDefaultEnumValue(item, columnsWithError, rowNumber);
            } else if (variableType == VariableType.Long) {
                ValidateMinMaxAndDefaultUintValues(item, columnsWithError, rowNumber);
            } else if (variableType == VariableType.Float) {
                ValidateMinMaxAndDefaultRealValues(item, columnsWithError, rowNumber);
            }
        }

        // One result covers every flagged column and row.
        if (columnsWithError.Count > 0) {
            yield return new ValidationResult(Resources.CsvImport_InvalidCellValuesWillBeReplaced, JoinColumnErrors(columnsWithError));
        }

        if (_next is null) {
            yield break;
        }

        foreach (ValidationResult result in _next.Validate(dataTable, document)) {
            yield return result;
        }
    }

    private static void ValidateDefaultEnumValue(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        // A missing EnumString counts as zero labels; "A|B|C" counts as 3.
        int labelCount = (row.TryGetValue("EnumString", out var enumString) ? enumString.Split('|').Length : 0);
        if (!row.TryGetValue("DefaultValue", out var defaultValue)) {
            return;
        }

        // The default must parse as uint and not exceed the label count; with 3 labels, values 0
        // through 3 pass, and an empty-label row only accepts 0.
        if (!uint.TryParse(defaultValue, out var result) || result > labelCount) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }

    /// <summary>
    /// Missing or empty limits default to 0 and uint.MaxValue. An unparsable limit is flagged and
    /// its bound stays at the default. Negative text such as "-5" fails uint parsing.
    /// </summary>
    private static void ValidateMinMaxAndDefaultUintValues(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        uint minValue = 0u;
        if (row.TryGetValue("MinValue", out var minText) && !string.IsNullOrEmpty(minText)) {
            if (uint.TryParse(minText, out var parsedMin)) {
                minValue = parsedMin;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MinimumValue, rowIndex);
            }
        }

        uint maxValue = uint.MaxValue;
        if (row.TryGetValue("MaxValue", out var maxText) && !string.IsNullOrEmpty(maxText)) {
            if (uint.TryParse(maxText, out var parsedMax)) {
                maxValue = parsedMax;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MaximumValue, rowIndex);
            }
        }

        // A missing DefaultValue is not flagged.
        if (!row.TryGetValue("DefaultValue", out var defaultText)) {
            return;
        }

        // Example: min 10, max 20 and default 25 flags the DefaultValue column.
        if (!uint.TryParse(defaultText, out var defaultValue) || defaultValue < minValue || defaultValue > maxValue) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }

    /// <summary>
    /// Missing limits default to float.MinValue and float.MaxValue. Commas are turned into dots and
    /// parsing uses the invariant culture, so "1,5" and "1.5" both read as 1.5.
    /// </summary>
    private static void ValidateMinMaxAndDefaultRealValues(DataRow row, Dictionary<string, List<int>> columnsWithError, int rowIndex) {
        float minValue = float.MinValue;
        if (row.TryGetValue("MinValue", out var minText) && !string.IsNullOrEmpty(minText)) {
            if (float.TryParse(minText.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float parsedMin)) {
                minValue = parsedMin;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MinimumValue, rowIndex);
            }
        }

        float maxValue = float.MaxValue;
        if (row.TryGetValue("MaxValue", out var maxText) && !string.IsNullOrEmpty(maxText)) {
            if (float.TryParse(maxText.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float parsedMax)) {
                maxValue = parsedMax;
            }
            else {
                AddInvalidRowToDictionary(columnsWithError, Resources.VariableTable_MaximumValue, rowIndex);
            }
        }

        if (!row.TryGetValue("DefaultValue", out var defaultText)) {
            return;
        }

        // The default is checked against the same bounds as in the unsigned case; e.g. max 2.5 and
        // default "3,0" flags DefaultValue.
        if (!float.TryParse(defaultText.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var defaultValue) || defaultValue < minValue || defaultValue > maxValue) {
            AddInvalidRowToDictionary(columnsWithError, Resources.String260, rowIndex);
        }
    }
}
