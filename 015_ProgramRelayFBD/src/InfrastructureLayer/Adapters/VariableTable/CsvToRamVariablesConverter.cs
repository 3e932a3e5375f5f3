/*
 * Turns rows of a variable table into RAM variable descriptors. The type column decides the path.
 * Text with brackets, such as "Boolean [0..10]", becomes an array descriptor whose element type
 * and ranges are parsed from that text. Any other type name becomes a simple variable with a
 * default value parsed for its type. Element rows go through CreateArrayElementVariable, which
 * needs the array descriptor built earlier for the same array. It reads the element's indexes from
 * its name and writes the element's default into that array. Name truncation and the parsing of
 * user strings come from the base converter.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ApplicationLayer.Interfaces;
    using DomainLayer.VariableDescriptors;
    using Jalmenex.ProgrammableRelay;
    using VariablesTable;

    public sealed class CsvToRamVariablesConverter : CsvToVariablesConverter<BaseVariableInfo>
    {
        public CsvToRamVariablesConverter(ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(truncateNameToMaxLengthService)
        {
        }

        /// <summary>
        /// The default comes from the DefaultValue column, or "0" when the row has no such column.
        /// It is wrapped and converted to the row's type. Arrays get no default here, because their
        /// per-element defaults arrive later through CreateArrayElementVariable.
        /// </summary>
        public override BaseVariableInfo CreateVariableFromCsvRow(DataRow dataRow)
        {
            var variableTypeValue = dataRow.GetValue("VariableType");
            var variableType = UserNameToType(variableTypeValue);
            var defaultValue = variableType == Jalmenex.ProgrammableRelay.VariableType.Array
                ? null
                : new ValuePropertyEx(GetDefaultValueFromUserStringByVariableType(
                    variableType,
                    dataRow.TryGetValue("DefaultValue", out var value) ? value : "0"));
            // For arrays defaultValue is null, so the null-conditional call skips the conversion.
            defaultValue?.ConvertToNewType(variableType);

            var variableName = TruncateNameToMaxLengthService.Truncate(dataRow.GetValue("VariableName"));
            // Retain is true only when the column exists and holds exactly "Yes". A missing
            // column, "yes" or "1" all give false.
            var isRetain = dataRow.TryGetValue("IsRetain", out var valueWithRetain)
                && UserStringToBoolWithFalseAsDefault(valueWithRetain);
            var comment = dataRow.TryGetValue("Comment", out var valueWithComment)
                ? valueWithComment
                : string.Empty;

            // The row's own type goes into TypeVariable through the initializer, next to the fixed
            // constructor argument.
            BaseVariableInfo CreateSimpleVariable() =>
                new VariableInfo(Jalmenex.ProgrammableRelay.VariableType.Boolean)
                {
                    NameVariable = variableName,
                    TypeVariable = variableType,
                    IsRetain = isRetain,
                    DefaultValue = defaultValue,
                    Comment = comment
                };

            BaseVariableInfo CreateArrayVariableInfo()
            {
                // For "Float[0..3, 1..2]" the type group is "Float" and the ranges group is "0..3,
                // 1..2". If the text does not match, for example with an unknown element name, the
                // ranges group is empty. Splitting it yields one empty string, which fails the
                // range pattern and throws FormatException.
                var match = Regex.Match(variableTypeValue, @"^(?<type>Boolean|Long|Float)\s*\[\s*(?<ranges>.+?)\s*\]$", RegexOptions.IgnoreCase);
                var rangesString = match.Groups["ranges"].Value;
                var ranges = new System.Collections.Generic.List<ArrayRange>();
                foreach (var rangeStr in rangesString.Split(','))
                {
                    // Each range must be digits, "..", digits after trimming. "1..2" becomes
                    // ArrayRange(1, 2). Ranges are kept in written order, one per dimension, and
                    // digit runs too large for int make int.Parse throw.
                    var rangeMatch = Regex.Match(rangeStr.Trim(), @"^(?<start>\d+)\.\.(?<end>\d+)$");
                    if (!rangeMatch.Success) throw new FormatException();
                    int start = int.Parse(rangeMatch.Groups["start"].Value);
                    int end = int.Parse(rangeMatch.Groups["end"].Value);
                    ranges.Add(new ArrayRange(start, end));
                }

                // The element type goes through UserNameToType, whose map holds the names
                // capitalized, so the matched name is brought to that form.
                var typeName = match.Groups["type"].Value;
                // The array is built without a DefaultValue. Element rows fill it in by index
                // afterwards.
                return new ArrayVariableInfo(
                    new ArrayType(
                        UserNameToType(char.ToUpperInvariant(typeName[0]) + typeName.Substring(1).ToLowerInvariant()),
                        ranges),
                    Jalmenex.ProgrammableRelay.VariableType.Array)
                {
                    NameVariable = variableName,
                    TypeVariable = variableType,
                    IsRetain = isRetain,
                    Comment = comment
                };
            }

            return variableType == Jalmenex.ProgrammableRelay.VariableType.Array
                ? CreateArrayVariableInfo()
                : CreateSimpleVariable();
        }

        /// <summary>
        /// The second argument must be the ArrayVariableInfo made from the array's own row,
        /// otherwise InvalidOperationException is thrown. The element name is not truncated because
        /// it is used only to read indexes.
        /// </summary>
        public override BaseVariableInfo CreateArrayElementVariable(DataRow dataRow, BaseVariableInfo arrayVariable)
        {
            if (arrayVariable is not ArrayVariableInfo arrayVariableInfo)
            {
                throw new InvalidOperationException();
            }

            var variableName = dataRow.GetValue("VariableName");
            var elementType = arrayVariableInfo.ArrayType.ElementType;
            // An element type of Array gets a default of 0. Any other element type parses
            // DefaultValue, or "0" when the column is absent.
            var defaultValue = elementType == Jalmenex.ProgrammableRelay.VariableType.Array
                ? new ValuePropertyEx(0)
                : new ValuePropertyEx(GetDefaultValueFromUserStringByVariableType(
                    elementType,
                    dataRow.TryGetValue("DefaultValue", out var value) ? value : "0"));

            defaultValue.ConvertToNewType(elementType);

            var comment = dataRow.TryGetValue("Comment", out var valueWithComment)
                ? valueWithComment
                : string.Empty;

            // Every bracket group counts. "Arr[2][1, 3]" gives the groups "2" and "1, 3", which
            // flatten to the indexes 2, 1, 3. "Arr[2,3]" gives 2, 3. A name without any bracket
            // group throws.
            var elementIndexes = Regex.Matches(variableName, @"\[\s*(\d+(?:\s*,\s*\d+)*)\s*\]");
            if (elementIndexes.Count == 0)
            {
                throw new InvalidOperationException();
            }

            var indexes = elementIndexes.Cast<Match>().SelectMany(match => GetElementIndexes(match.Groups[1].Value)).ToList();
            var arrayElementVariableInfo =
                new ArrayElementVariableInfo(arrayVariableInfo, indexes)
                {
                    Comment = comment,
                    DefaultValue = defaultValue
                };
            // Records this element's default inside the array descriptor at the position the
            // element descriptor derived from the index list.
            arrayVariableInfo.UpdateDefaultValueByIndex(defaultValue.Value, arrayElementVariableInfo.ElementIndex);

            return arrayElementVariableInfo;
        }

        /// <summary>
        /// Lazily splits a comma list that the regex has already restricted to digits and spaces,
        /// so only int overflow can make Parse fail. An empty string yields nothing.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<int> GetElementIndexes(string indexes)
        {
            if (string.IsNullOrEmpty(indexes))
            {
                yield break;
            }

            foreach (var indexString in indexes.Split(','))
            {
                yield return int.Parse(indexString.Trim());
            }
        }
    }
}
