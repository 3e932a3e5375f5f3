/*
 * Converts the variables of a function block instance into SimulationVariable records for the ST
 * context. Each record carries the variable's position, the instance id, the simulated value as
 * bytes, the byte size of its value type, and the block's unique id as a string. The value bytes
 * depend on whether the variable is an array and whether its simulated value is already
 * array-shaped.
 */
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    internal sealed class Translator
    {
        public static IEnumerable<SimulationVariable> ToSimulationVariables(FunctionalBlockInstance instance, Guid functionBlockUId)
        {
            // The index from Select is the variable's position in GetVariables order, and it is
            // used as the variable index.
            return instance.GetVariables().Select((variable, i) => To(variable, i, instance.InstanceId, functionBlockUId.ToString()));
        }

        static SimulationVariable To(BaseVariable variable, int variableIndex, int fbInstanceId, string? functionBlockUId)
        {
            // The size comes from the template's value type, not from the length of the value
            // bytes.
            return new(variableIndex, fbInstanceId, GetValueSimulator(variable), Architecture.SizeOf(variable.Template.ValueType), functionBlockUId);
        }

        static byte[] GetValueSimulator(BaseVariable variable)
        {
            // An array template with an array-valued simulator is written as that value's bytes,
            // converted using the template's value type.
            if (variable.Template is VariableArrayTemplate vat && variable.ValueSimulator is VariableValueAsArray arrayValue)
            {
                return arrayValue.GetValueAsByteArray(variable.Template.ValueType);    //массив уже одномерный, значит так и записываем
            }
            else if (variable.Template is VariableArrayTemplate arrayTemplate)  //некоторые операторы добавляют симуляцию значения только к первому элементу
            {
                // An array template without an array-valued simulator is written as zero for each
                // element in that element's type, concatenated, so any simulated value is not
                // used.
                return arrayTemplate.Elements.SelectMany(item => VariableValueConverter.Instance.ConvertFrom(0, item.ValueType)).ToArray();
            }
            else
            {
                // A non-array variable has its simulated value converted using the template's
                // value type.
                return VariableValueConverter.Instance.ConvertFrom(variable.ValueSimulator, variable.Template.ValueType);
            }
        }
    }
}
