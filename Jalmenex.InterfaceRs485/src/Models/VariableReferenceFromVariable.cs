/*
 * Describes one link from an RS-485 variable to a project variable, so the link can be shown as a
 * path, cleared, or matched to the variable that owns it.
 */
using System.Reflection;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Ссылка переменной устройства RS-485 на переменную процесса, которая запускает обмен или
    /// принимает его результат.
    /// </summary>
    internal sealed class VariableReferenceFromVariable : BaseVariableReferenceFromProperty
    {
        private readonly Rs485VariableModel _variableModel;
        private readonly string _propertyDisplayName;

        public VariableReferenceFromVariable(Rs485VariableModel variableModel, string propertyName, string propertyDisplayName)
            : base(propertyName, ReferenceToDocumentType.Device, ReferenceAction.Output)
        {
            _variableModel = variableModel;
            _propertyDisplayName = propertyDisplayName;
        }

        public override void ClearReference()
        {
            // Finds the named property, internal ones included, and sets it to null, which also
            // clears the stored id; an unknown name does nothing.
            _variableModel.GetType()
                .GetProperty(PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?.SetValue(_variableModel, null, null);
        }

        public override string GetPath()
        {
            // A device that is missing or of another type leaves the device segment empty.
            return $"RS-485 / {(_variableModel.DeviceModelInfo as BaseRs485DeviceModel)?.Name} / {_variableModel.Name} / {_propertyDisplayName}";
        }

        public override bool EqualsTarget(object target)
        {
            return ReferenceEquals(_variableModel, target);
        }
    }
}
