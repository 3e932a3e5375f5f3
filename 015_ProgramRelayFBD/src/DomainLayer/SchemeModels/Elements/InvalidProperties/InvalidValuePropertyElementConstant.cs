/*
 * Holds one untyped Value for a constant element, converted through ValueTypeConverter, with
 * category and name given by resource keys.
 */
using System.ComponentModel;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.InvalidProperties;

internal sealed class InvalidValuePropertyElementConstant : InvalidValuePropertyElement
{
    [MyCategory("String55")]
    [MyDisplayName("String61")]
    [ExternalProperty("Value")]
    [TypeConverter(typeof(ValueTypeConverter))]
    public object? Value { get; set; }
}
