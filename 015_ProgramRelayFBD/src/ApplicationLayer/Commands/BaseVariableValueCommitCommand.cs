/*
 * Base for commands that commit a simulation value to a program variable and can be cancelled. Two
 * commands are equal when their variable descriptors share a UniqueId, whatever the subclass or
 * the value carried, and the hash code uses the same identifier, so hash-based collections hold at
 * most one commit per variable. The shared static helper is called after an array element's value
 * has been set, and it rewrites the parent array's simulated value to match.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal abstract class BaseVariableValueCommitCommand : ICanceledCommand<ProgramCode>
    {
        protected abstract IVariableDescriptor VariableInfo { get; }

        public abstract void Execute(ProgramCode program);

        public abstract void Cancel();

        public override bool Equals(object obj)
        {
            if (!(obj is BaseVariableValueCommitCommand other))
            {
                return false;
            }

            return Equals(other.VariableInfo.UniqueId, VariableInfo.UniqueId);
        }

        public override int GetHashCode()
        {
            return VariableInfo.UniqueId.GetHashCode();
        }

        protected static void UpdateArraySimulationValue(IArrayElementVariableInfo elementVariable, IRealVariable variable, ProgramCode program)
        {
            object GetElementValue(object value)
            {
                return VariableValueConverter.Instance
                    .ConvertTo(value, ((BaseVariable)variable).Template.ValueType);
            }

            var parentVariable = elementVariable.GetParentRealVariable(program);
            // The helper throws when the parent's simulator does not hold an array value.
            var parentSimulatedValue = parentVariable.ValueSimulator as VariableValueAsArray
                ?? throw new InvalidOperationException();
            var originalValues = new object[parentSimulatedValue.Value.Count];
            var elementIndex = elementVariable.ElementIndex;

            for (var i = 0; i < parentSimulatedValue.Value.Count; i++)
            {
                // Every slot is converted to the element variable's template value type, and the
                // slot at the element's own index takes the element's current simulated value. For
                // example, with a parent of 3 slots and ElementIndex 1, the result is [old0,
                // element value, old2], and it is stored as a new array value.
                originalValues[i] = i == elementIndex
                    ? GetElementValue(variable.ValueSimulator)
                    : GetElementValue(parentSimulatedValue.Value[i]);
            }

            parentVariable.SetSimulationValue(new VariableValueAsArray(originalValues));
        }
    }
}
