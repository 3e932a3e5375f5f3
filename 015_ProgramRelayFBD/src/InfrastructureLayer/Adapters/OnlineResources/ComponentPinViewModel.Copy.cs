/*
 * Describes one pin of a component for display, with its name, description, type and optional
 * array ranges. DisplayedType turns the type and the first array range into the text that is
 * shown.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class ComponentPinViewModel
{
    public string Name { get; init; }

    [Browsable(false)]
    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType Type { get; init; }

    public string Description { get; init; }

    /// <summary>
    /// Looks up the converter that the TypeConverter attribute declares on Type and formats the
    /// value in the current UI culture. With no converter it falls back to the enum's ToString.
    /// </summary>
    public string DisplayedType
    {
        get
        {
            TypeConverter converter = TypeDescriptor.GetProperties(this)["Type"]?.Converter;
            string convertedType = converter != null ? converter.ConvertTo(null, CultureInfo.CurrentUICulture, Type, typeof(string)) as string : Type.ToString();
            return CreatePinTypeDescription(convertedType);
        }
    }

    [Browsable(false)]
    public IReadOnlyList<ArrayRange> ArrayRanges { get; init; }

    /// <summary>
    /// Only the first range is used, so ranges (0,7) and (1,3) with type text T give "[0..7] T".
    /// Null or empty ranges leave the text unchanged.
    /// </summary>
    private string CreatePinTypeDescription(string convertedType)
    {
        if (ArrayRanges != null && ArrayRanges.Any())
        {
            return $"[{ArrayRanges.FirstOrDefault().StartIndex}..{ArrayRanges.FirstOrDefault().EndIndex}] {convertedType}";
        }
        return convertedType;
    }
}
