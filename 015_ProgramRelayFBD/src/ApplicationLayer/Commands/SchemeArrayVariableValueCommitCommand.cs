/*
 * Commits a whole array value entered on the scheme to a device array variable's simulation. Each
 * entered value is converted to the array template's value type. The array's simulation value is
 * replaced with the converted array, and each element variable then receives the value at its
 * position. Both Execute and Cancel release the frozen state of the scheme element.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal sealed class SchemeArrayVariableValueCommitCommand : BaseVariableValueCommitCommand
    {
        private readonly object[] _newValue;
        private readonly ISelectionStyleableElement _selectableElement;

        protected override IVariableDescriptor VariableInfo { get; }

        public SchemeArrayVariableValueCommitCommand(
            object[] newValue,
            IVariableDescriptor variableInfo,
            ISelectionStyleableElement selectableElement)
        {
            _newValue = newValue;
            _selectableElement = selectableElement;
            VariableInfo = variableInfo;
        }

        public override void Execute(ProgramCode program)
        {
            // The command throws VariableNotFound when the descriptor does not resolve to a
            // DeviceArrayVariable, including when it resolves to a variable of another kind.
            var realElement = VariableInfo.GetVariable(program) as DeviceArrayVariable
                ?? throw new InvalidOperationException(Resources.VariableNotFound);
            // The converted array has the length of the entered value, not of the element list.
            // With 4 entered values and 3 elements, the array value holds 4 items and only
            // elements 0 to 2 are set.
            var convertedValue = new object[_newValue.Length];

            for (var i = 0; i < _newValue.Length; i++)
            {
                convertedValue[i] = VariableValueConverter.Instance.ConvertTo(_newValue[i], realElement.Template.ValueType);
            }

            realElement.SetSimulationValue(new VariableValueAsArray(convertedValue));

            // Each element is indexed by position in the converted array. Elements past the end
            // of the new value keep their values.
            for (var i = 0; i < Math.Min(convertedValue.Length, realElement.Elements.Count); i++)
            {
                realElement.Elements[i].SetSimulationValue(convertedValue[i]);
            }

            _selectableElement.DefreezeState();
        }

        public override void Cancel()
        {
            _selectableElement.DefreezeState();
        }
    }
}
