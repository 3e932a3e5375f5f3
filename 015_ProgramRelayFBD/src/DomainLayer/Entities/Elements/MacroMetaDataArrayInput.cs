/*
 * Describes a macro input that is an array by adding the element type and index ranges to the base
 * input's name, type and description.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

[Serializable]
public class MacroMetaDataArrayInput : MacroMetaDataInput
{
    public MacroMetaDataArrayInput(VariableType elementType, IReadOnlyList<ArrayRange> ranges, string inputName,
        VariableType inputType, object description) :
        base(inputName, inputType, description)
    {
        ElementType = elementType;
        // The caller's list is kept by reference, not copied.
        Ranges = ranges;
    }

    /// <summary>
    /// Leaves ElementType at its default and Ranges null; the base sets empty name and description.
    /// </summary>
    public MacroMetaDataArrayInput()
    {
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType ElementType { get; set; }
    public IReadOnlyList<ArrayRange> Ranges { get; set; }
}
