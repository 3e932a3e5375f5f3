/*
 * Emits program code that moves values into a function block instance's variables. For each target
 * variable it pushes the instance id as a 32-bit constant and then emits a set-to-block-variable
 * instruction. That instruction's attribute carries the variable's size, or for arrays the element
 * count and element size. InitializeFromStackByInputs runs this over a block's inputs, and
 * InitializeFromStack chooses the scalar or array path for one index. SaveInstanceIdToStack is
 * also used on its own by the output-loading service.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.ST
{
    internal class GenerateFbVariableInitializationService
    {
        public void InitializeFromStackByInputs(
            IEnumerable<FunctionBlockInput> functionBlockInputs,
            FunctionalBlockInstance fbInstance,
            ProgramCode program)
        {
            // Inputs are handled last to first: variable indexes 3, 5, 7 are set in the order 7,
            // 5, 3, so the first set pairs with the value on top of a stack filled in input order.
            var reverseOrderedInputVariableIndexes = functionBlockInputs
                .Select(item => item.VariableIndex)
                .Reverse();

            foreach (var variableIndex in reverseOrderedInputVariableIndexes)
            {
                InitializeFromStack(variableIndex, fbInstance, program);
            }
        }

        public void InitializeFromStack(int variableIndex, FunctionalBlockInstance fbInstance, ProgramCode program)
        {
            var deviceVariable = fbInstance.GetVariableByIndex(variableIndex);

            // Array variables need the array form of the attribute; every other variable kind
            // takes the scalar path.
            if (deviceVariable is DeviceArrayVariable deviceArrayVariable)
            {
                InitializeForDeviceArrayVariable(deviceArrayVariable, variableIndex, fbInstance, program);
            }
            else
            {
                InitializeForDeviceVariable(deviceVariable, variableIndex, fbInstance, program);
            }
        }

        private void InitializeForDeviceVariable(BaseVariable deviceVariable,
            int variableIndex, FunctionalBlockInstance fbInstance, ProgramCode program)
        {
            SaveInstanceIdToStack(fbInstance.InstanceId, program);
            SaveToFunctionBlockVariable(deviceVariable, variableIndex, program);
        }

        private void InitializeForDeviceArrayVariable(DeviceArrayVariable deviceArrayVariable,
            int variableIndex, FunctionalBlockInstance fbInstance, ProgramCode program)
        {
            SaveInstanceIdToStack(fbInstance.InstanceId, program);
            SaveToFunctionBlockArrayElementVariable(deviceArrayVariable, variableIndex, program);
        }

        public void SaveInstanceIdToStack(int instanceId, ProgramCode program)
        {
            // BitConverter yields the int's four bytes in the machine's byte order, and the same
            // bytes are stored as a constant block and passed to the 32-bit push.
            var instanceIdBytes = System.BitConverter.GetBytes(instanceId);
            program.AddConstantBlockToCode(instanceIdBytes);
            Methods.Blocks[FB.PUSH_32].Invoke(program, instanceIdBytes);
        }

        private static void SaveToFunctionBlockVariable(BaseVariable variable, int variableIndex, ProgramCode program)
        {
            var variableAttribute = new VariableAttribute(
                Architecture.SizeOf(variable.Template.ValueType),
                VariableParameterTypes.Default);

            program.AddFunctionBlockVariableToCode(variableAttribute, variableIndex, FB.SET_TO_FUNCTIONAL_BLOCK_VAR);
            Methods.Blocks[FB.SET_TO_FUNCTIONAL_BLOCK_VAR].Invoke(program, variable);
        }

        private static void SaveToFunctionBlockArrayElementVariable(DeviceArrayVariable variable, int variableIndex, ProgramCode program)
        {
            var attribute = VariableAttribute.AsArray(variable.Elements.Count, Architecture.SizeOf(variable.Template.ValueType), VariableParameterTypes.Default);
            program.AddFunctionBlockVariableToCode(attribute, variableIndex, FB.SET_TO_FUNCTIONAL_BLOCK_VAR);
            Methods.Blocks[FB.SET_TO_FUNCTIONAL_BLOCK_VAR].Invoke(program, variable);
        }
    }
}
