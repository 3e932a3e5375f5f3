/*
 * Holds one untyped DefaultValue for a variable element, converted through ValueTypeConverter,
 * with category, name and description given by resource keys.
 */
using System.ComponentModel;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.InvalidProperties;

internal sealed class InvalidValuePropertyElementVar : InvalidValuePropertyElement
{
    [MyCategory("String55")]
    [MyDisplayName("String260")]
    [MyDescription("String261")]
    [TypeConverter(typeof(ValueTypeConverter))]
    public object? DefaultValue { get; set; }
}
