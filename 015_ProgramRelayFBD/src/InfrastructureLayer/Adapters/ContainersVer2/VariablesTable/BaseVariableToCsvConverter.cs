/*
 * Shared helpers for converters that write variables as semicolon-separated CSV rows. Cell text is
 * stripped of quote, separator and line-break characters, and types, booleans and catalog sections
 * are turned into the user-facing words that the import side reads back.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

public abstract class BaseVariableToCsvConverter {

    /// <summary>
    /// Null becomes an empty cell. Double quotes become single quotes, and semicolons and newlines
    /// become spaces, so a value cannot split its row into extra cells.
    /// </summary>
    protected static string SanitizeForCsv(string value) {
        return value?.Replace("\"", "'").Replace(";", " ").Replace(Environment.NewLine, " ") ?? "";
    }

    /// <summary>
    /// Long and UInt32 are both written as "Long"; any other type throws.
    /// </summary>
    protected static string TypeToUserName(VariableType type) {
        return (type) switch
        {
            VariableType.Boolean => "Boolean",
            VariableType.Long or VariableType.UInt32 => "Long",
            VariableType.Float => "Float",
            _ => throw new NotImplementedException(type.ToString()), 
        };
    }

    /// <summary>
    /// The element type name is followed by a space and the array's range text, e.g. "Float " plus
    /// whatever GetRangesAsString returns.
    /// </summary>
    protected static string ArrayTypeToUserName(ArrayType arrayType) {
        string ranges = arrayType.GetRangesAsString();
        return arrayType.ElementType switch {
            VariableType.Boolean => "Boolean " + ranges,
            VariableType.Long or VariableType.UInt32 => "Long " + ranges,
            VariableType.Float => "Float " + ranges,
            _ => throw new NotImplementedException(arrayType.ElementType.ToString()), 
        };
    }

    protected static string BoolToUserString(bool value) {
        return value ? "Yes" : "No";
    }

    /// <summary>
    /// Walks Parent links from the given section up to the root, then reverses the list so the path
    /// reads root first, e.g. Root\Sub\Leaf; a null section yields an empty string.
    /// </summary>
    protected static string CatalogSectionToUserString(VariableCatalogSection variableCatalogSection) {
        List<VariableCatalogSection> sections = new();
        for (; variableCatalogSection is not null; variableCatalogSection = variableCatalogSection.Parent) {
            sections.Add(variableCatalogSection);
        }

        return string.Join("\\", sections
            .AsEnumerable()
            .Reverse()
            .Select((VariableCatalogSection t) => SanitizeForCsv(t.Name)));
    }
}
