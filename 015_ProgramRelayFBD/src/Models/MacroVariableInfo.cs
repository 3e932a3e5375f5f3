/*
 * Describes a virtual, non-retained macro variable that exists only for simulation. A single
 * simulation variable serves as both its real and its simulation variable, whatever program is
 * passed. Type and name live in plain fields, and a type change carries the simulated value over
 * to the new type.
 */
using System;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    internal sealed class MacroVariableInfo : BaseVariableInfo, IMacroSimulationVariableInfo
    {
        private VariableType _typeVariable;
        private string _nameVariable;
        private readonly BaseVariable _simulateVariable;

        public MacroVariableInfo()
            : base(Guid.NewGuid())
        {
            // This runs before any type is set, so the template starts with the default
            // VariableType.
            _simulateVariable = new DeviceVariable(new VariableTemplate(_typeVariable, StorageType.Empty));
        }

        public override bool IsVirtual => true;

        public override bool IsRetain
        {
            get => false;
            // Assigned values are discarded, so IsRetain stays false.
            set
            {
            }
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            return _simulateVariable;
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            throw new NotSupportedException();
        }

        protected override VariableType GetVariableType()
        {
            return _typeVariable;
        }

        protected override void SetVariableType(VariableType variableType)
        {
            _typeVariable = variableType;
        }

        protected override bool OnTypeVariableChanging(VariableType newValue)
        {
            // The current value is read under the type in _typeVariable before the template
            // changes and is then converted into the new type, so a simulated value set earlier
            // survives a type change.
            var valueLastType = VariableValueConverter.Instance.ConvertTo(_simulateVariable.ValueSimulator, _typeVariable);
            _simulateVariable.Template.ValueType = newValue;
            _simulateVariable.SetSimulationValue(VariableValueConverter.Instance.ConvertFrom(valueLastType, newValue));

            return true;
        }

        protected override void SetNameVariable(string value)
        {
            _nameVariable = value;
        }

        protected override string GetNameVariable()
        {
            return _nameVariable;
        }

        public BaseVariable GetSimulationVariable()
        {
            return _simulateVariable;
        }
    }
}
