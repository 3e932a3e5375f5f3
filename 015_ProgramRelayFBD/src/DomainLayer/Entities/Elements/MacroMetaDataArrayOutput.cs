/*
 * Describes a macro output that is an array by adding the element type and index ranges to the
 * base output's name, type and description.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

[Serializable]
internal class MacroMetaDataArrayOutput : MacroMetaDataOutput
{
    public MacroMetaDataArrayOutput(VariableType elementType, IReadOnlyList<ArrayRange> ranges, string outputName,
        VariableType outputType, object description) :
        base(outputName, outputType, description)
    {
        ElementType = elementType;
        // The caller's list is kept by reference, not copied.
        Ranges = ranges;
    }

    /// <summary>
    /// Leaves ElementType at its default and Ranges null; the base sets empty name and description.
    /// </summary>
    public MacroMetaDataArrayOutput()
    {
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType ElementType { get; set; }
    public IReadOnlyList<ArrayRange> Ranges { get; set; }
}
