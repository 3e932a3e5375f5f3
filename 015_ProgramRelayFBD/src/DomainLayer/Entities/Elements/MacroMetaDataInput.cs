/*
 * Describes one macro input by its name, variable type and description. The description is always
 * stored wrapped in ValuePropertyEx. The parameterless constructor gives an empty name, type
 * Nothing and an empty description, so no field starts null.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

[Serializable]
public class MacroMetaDataInput
{
    private string _inputName;
    private VariableType _inputType;

    private ValuePropertyEx _description;

    public MacroMetaDataInput(string inputName, VariableType inputType, object description)
    {
        InputName = inputName;
        InputType = inputType;
        // Whatever object is passed in, the stored description is a new wrapper.
        Description = new ValuePropertyEx(description);
    }

    public MacroMetaDataInput()
    {
        InputName = string.Empty;
        InputType = VariableType.Nothing;
        Description = new ValuePropertyEx(string.Empty);
    }

    public string InputName
    {
        get => _inputName;
        set => _inputName = value;
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType InputType
    {
        get => _inputType;
        set => _inputType = value;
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
