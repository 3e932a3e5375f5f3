/*
 * Describes one macro output by its name, variable type and description. The description is always
 * stored wrapped in ValuePropertyEx. The parameterless constructor gives an empty name, type
 * Nothing and an empty description, so no field starts null.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

[Serializable]
public class MacroMetaDataOutput
{
    private string _outputName;
    private VariableType _outputType;

    private ValuePropertyEx _description;

    public MacroMetaDataOutput(string outputName, VariableType outputType, object description)
    {
        OutputName = outputName;
        OutputType = outputType;
        // Whatever object is passed in, the stored description is a new wrapper.
        Description = new ValuePropertyEx(description);
    }

    public MacroMetaDataOutput()
    {
        OutputName = string.Empty;
        OutputType = VariableType.Nothing;
        Description = new ValuePropertyEx(string.Empty);
    }

    public string OutputName
    {
        get => _outputName;
        set => _outputName = value;
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType OutputType
    {
        get => _outputType;
        set => _outputType = value;
    }

    /// <summary>
    /// ValueTypeConverter controls how the wrapped description is converted to and from text when
    /// the property is edited.
    /// </summary>
    [TypeConverter(typeof(ValueTypeConverter))]
    public ValuePropertyEx Description
    {
        get => _description;
        set => _description = value;
    }
}
