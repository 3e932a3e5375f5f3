/*
 * Describes a process-variable reference held in a property of a device model, marked as input.
 * Clearing it sets that property to null through reflection. The path text comes from resources
 * plus the property's display name. A target matches only when it is the very same device
 * instance.
 */
using System;
using System.Reflection;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary> 
/// Переменные процесса модуля Lora.
/// </summary>
internal sealed class VariableReferenceFromDevice : BaseVariableReferenceFromProperty
{
    private readonly LoraDeviceModel _deviceModel;
    private readonly string _propertyDisplayName;

    public VariableReferenceFromDevice(LoraDeviceModel deviceModel, string propertyName, string propertyDisplayName)
        : base(propertyName, ReferenceToDocumentType.Device, ReferenceAction.Input)
    {
        _deviceModel = deviceModel;
        _propertyDisplayName = propertyDisplayName;
    }

    public override void ClearReference()
    {
        var propertyInfo = _deviceModel.GetType()
            .GetProperty(PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // A property name that doesn't resolve on the model is ignored rather than thrown.
        if (propertyInfo != null)
        {
            propertyInfo.SetValue(_deviceModel, null, null);
        }
    }

    public override string GetPath()
    {
        return String.Format(Resources.DeviceParameterPath, Resources.InterfaceType,
            Resources.Parameters, _propertyDisplayName);
    }

    public override bool EqualsTarget(object target)
    {
        return ReferenceEquals(_deviceModel, target);
    }
}
