/*
 * Describes a process-variable reference held in a property of a Lora variable model, marked as
 * output. Clearing it sets that property to null through reflection. The path includes the
 * variable's name as it is at the moment GetPath runs, so renames show up. A target matches only
 * the same variable instance.
 */
using System;
using System.Reflection;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary> 
/// Переменные процесса модуля Lora.
/// </summary>
internal sealed class VariableReferenceFromVariable : BaseVariableReferenceFromProperty
{
    private readonly LoraVariableModel _variableModel;
    private readonly string _propertyDisplayName;

    public VariableReferenceFromVariable(LoraVariableModel variableModel, string propertyName, string propertyDisplayName)
        : base(propertyName, ReferenceToDocumentType.Device, ReferenceAction.Output)
    {
        _variableModel = variableModel;
        _propertyDisplayName = propertyDisplayName;
    }

    public override void ClearReference()
    {
        // Both public and non-public instance properties are searched; a name that isn't found
        // leaves the model unchanged.
        var propertyInfo = _variableModel.GetType()
            .GetProperty(PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (propertyInfo != null)
        {
            propertyInfo.SetValue(_variableModel, null, null);
        }
    }

    public override string GetPath()
    {
        return String.Format(Resources.VariableParameterPath, Resources.InterfaceType, Resources.Parameters,
            _variableModel.Name, _propertyDisplayName);
    }

    public override bool EqualsTarget(object target)
    {
        return ReferenceEquals(_variableModel, target);
    }
}
