/*
 * Base for converters that turn variable-table rows into descriptors. It holds the name-truncation
 * service and turns the table's user-facing strings into variable types, meta types, typed values
 * and yes/no flags. Derived converters implement the two row methods and build their results with
 * these helpers.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using ApplicationLayer.Interfaces;
    using Jalmenex.ProgrammableRelay;
    using VariablesTable;

    public abstract class CsvToVariablesConverter<T>
        where T : BaseVariableInfo
    {
        /// <summary>
        /// Only three scalar names are known, and "Long" stands for UInt32. The lookup is
        /// case-sensitive, so "boolean" or any unknown name throws KeyNotFoundException from the
        /// indexer.
        /// </summary>
        private static readonly Dictionary<string, VariableType> _typeUserNameMap =
            new()
            {
                { "Boolean", VariableType.Boolean },
                { "Long", VariableType.UInt32 },
                { "Float", VariableType.Float },
            };

        protected readonly ITruncateNameToMaxLengthService TruncateNameToMaxLengthService;

        protected CsvToVariablesConverter(ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            // A null service is rejected here, so derived converters can use the field without
            // checks.
            TruncateNameToMaxLengthService = truncateNameToMaxLengthService ??
                                             throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        public abstract T CreateVariableFromCsvRow(DataRow dataRow);

        public abstract T CreateArrayElementVariable(DataRow dataRow, T arrayVariable);

        /// <summary>
        /// Any text containing both brackets counts as an array, whatever lies between them.
        /// Everything else must be an exact key of the map.
        /// </summary>
        protected VariableType UserNameToType(string typeUserName)
        {
            // В случае массива тип пользователя выглядит к примеру так: "Boolean [0..10]".
            return typeUserName.Contains('[') && typeUserName.Contains(']')
                ? VariableType.Array
                : _typeUserNameMap[typeUserName];
        }

        protected VariableMetaType UserNameToVariableMetaType(string userNameMetaType)
        {
            // Case-insensitive. An unknown name throws ArgumentException.
            return (VariableMetaType)Enum.Parse(typeof(VariableMetaType), userNameMetaType, ignoreCase: true);
        }

        /// <summary>
        /// Unlike the variant below, an empty string is not turned into null. It is parsed and so
        /// falls back to the type's zero or false.
        /// </summary>
        protected object GetDefaultValueFromUserStringByVariableType(VariableType variableType, string userStringValue)
        {
            return GetValueFromUserString(variableType, userStringValue);
        }

        /// <summary>
        /// Null or empty input yields null instead of a parsed value.
        /// </summary>
        protected object GetValueFromUserStringByVariableType(VariableType variableType, string userStringValue)
        {
            if (string.IsNullOrEmpty(userStringValue))
            {
                return null;
            }

            return GetValueFromUserString(variableType, userStringValue);
        }

        /// <summary>
        /// Text that does not parse gives zero for numeric types. Float accepts a comma as decimal
        /// mark, so "1,5" becomes "1.5" and parses to 1.5f. Boolean is true for any casing of
        /// "true" or for exactly "1", and "0" or "yes" give false. Types outside the four cases
        /// throw NotSupportedException.
        /// </summary>
        static object GetValueFromUserString(VariableType variableType, string userStringValue)
        {
            return variableType switch
            {
                VariableType.UInt32 => uint.TryParse(userStringValue, out var value) ? value : 0u,
                VariableType.IntUnsigned =>
                    ushort.TryParse(userStringValue, out var uintValue) ? uintValue : 0,
                VariableType.Float => float.TryParse(
                    userStringValue.Replace(',', '.'),
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture,
                    out var floatValue)
                    ? floatValue
                    : 0f,
                VariableType.Boolean => bool.TryParse(userStringValue, out var boolValue) && boolValue ||
                                        userStringValue == "1",
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// True only for exactly "Yes". Null, empty and other casings give false.
        /// </summary>
        protected bool UserStringToBoolWithFalseAsDefault(string userString)
        {
            return userString == "Yes";
        }

        /// <summary>
        /// False only for exactly "No". Null, empty and anything else give true.
        /// </summary>
        protected bool UserStringToBoolWithTrueAsDefault(string userString)
        {
            return userString != "No";
        }
    }
}
