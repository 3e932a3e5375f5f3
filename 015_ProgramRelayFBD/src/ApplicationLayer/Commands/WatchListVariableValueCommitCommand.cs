/*
 * Commits a value entered in a watch list to a variable's simulation. The value is converted to
 * the variable's TypeVariable before it is set. For an array element, the base helper then
 * rewrites the parent array's simulated value. Cancel does nothing.
 */
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal sealed class WatchListVariableValueCommitCommand : BaseVariableValueCommitCommand
    {
        private readonly BaseVariableInfo _variableInfo;
        private readonly object _newValue;

        protected override IVariableDescriptor VariableInfo
        {
            get { return _variableInfo; }
        }

        public WatchListVariableValueCommitCommand(BaseVariableInfo variableInfo, object newValue)
        {
            _variableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
            _newValue = newValue;
        }

        public override void Execute(ProgramCode program)
        {
            var realVariable = _variableInfo.GetRealVariable(program);

            // An unresolved variable is skipped silently, with no value set and no exception.
            if (realVariable == null)
            {
                return;
            }

            var convertedValue = VariableValueConverter.Instance.ConvertTo(_newValue, _variableInfo.TypeVariable);

            realVariable.SetSimulationValue(convertedValue);

            // The element's value is set first, because the helper reads the parent slot's value
            // from the element's simulator.
            if (_variableInfo is IArrayElementVariableInfo elementVariable)
            {
                BaseVariableValueCommitCommand.UpdateArraySimulationValue(elementVariable, realVariable, program);
            }
        }

        public override void Cancel()
        {
        }
    }
}
