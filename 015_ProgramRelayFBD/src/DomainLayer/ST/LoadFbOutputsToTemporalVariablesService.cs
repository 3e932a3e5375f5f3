/*
 * Emits program code that copies a function block instance's outputs into the variables attached
 * to the block element's output ports. Outputs are sorted by variable index and ports by vertical
 * position, then paired in that order. For each pair the code reuses or creates a private variable
 * and pushes the instance id through the shared initialization service. It then emits a load from
 * the block variable, raises the deferred shape event, converts Boolean arrays and pops the result
 * into the port's variable.
 */
using System;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST.Events;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.ST
{
    internal class LoadFbOutputsToTemporalVariablesService
    {
        private readonly GenerateFbVariableInitializationService _generateFbVariableInitialization;

        internal LoadFbOutputsToTemporalVariablesService(GenerateFbVariableInitializationService generateFbVariableInitialization)
        {
            _generateFbVariableInitialization = generateFbVariableInitialization;
        }

        public void Load(StFunctionBlockElement element,
            ProgramCode program, FunctionalBlockInstance fbInstance,
            System.Collections.Generic.IEnumerable<FunctionBlockOutput> outputs)
        {
            // The i-th port from the top reads the i-th smallest index. For example, indexes 4 and
            // 2 give [2, 4], and ports at Y 10 and Y 30 receive 2 and 4.
            var outputVariablesIndexes = outputs
                .OrderBy(item => item.VariableIndex)
                .Select(item => item.VariableIndex)
                .ToArray();

            // The query is lazy, so the index lookup runs inside the loop; the element needs at
            // least as many outputs as output ports, otherwise the array index throws.
            var orderedOutputPorts = element.Ports.Nodes
                .OfType<PortConnection>()
                .Where(item => item.TypePort == PortType.Output)
                .OrderBy(item => item.Location.Y)
                .Select((port, i) => (port, outputVariableIndex: outputVariablesIndexes[i], i));

            foreach (var (port, outputVariableIndex, shapeIndex) in orderedOutputPorts)
            {
                // A port without a loading variable, or whose variable index is negative, cannot
                // be compiled and raises CompilerException.
                var elementVariable = port.PortState?.LoadingVariable
                    ?? throw new CompilerException();

                if (elementVariable.IndexVariable < 0)
                    throw new CompilerException();

                // A variable the program already knows is reused; otherwise one is created with
                // private storage, as an array when the port type is an array.
                var variableInfo = program.GetVariable(elementVariable.IndexVariable)
                    ?? CreateVariableInfo(elementVariable.IndexVariable, elementVariable.PortDataType);

                _generateFbVariableInitialization.SaveInstanceIdToStack(fbInstance.InstanceId, program);

                var fbVariable = fbInstance.GetVariableByIndex(outputVariableIndex);

                var variableAttribute = CreateVariableAttribute(fbVariable);
                program.AddFunctionBlockVariableToCode(variableAttribute, outputVariableIndex, FB.LOAD_FROM_FUNCTIONAL_BLOCK_VAR);
                Methods.Blocks[FB.LOAD_FROM_FUNCTIONAL_BLOCK_VAR].Invoke(program, fbInstance.InstanceId, fbVariable);

                // Creation is deferred and captures the instruction count right after the load,
                // tied to the display shape at the same position; a block inside a macro has none.
                if (shapeIndex < element.OutputValueShapes.Count)
                    DomainEvents.RaiseWithDeferredCreation(() => new FunctionBlockOutputLoadedEvent(
                        program.CurrentInstructionCount,
                        element.OutputValueShapes[shapeIndex]));

                // Only Boolean arrays are converted, by building a converter element sized to the
                // array's element count into the program between the load and the pop.
                if (ShouldConvertOutputValue(fbVariable))
                {
                    ConvertByteToBoolean(fbVariable);
                }

                // The pop ends each port's sequence by storing the loaded value into that port's
                // variable.
                program.AddVariableBlockToCode(variableInfo.Id, FB.POP);
                Methods.Blocks[FB.POP].Invoke(program, variableInfo);
            }

            VariableAttribute CreateVariableAttribute(BaseVariable fbVariable)
            {
                var variableSize = Architecture.SizeOf(fbVariable.Template.ValueType);

                // Array templates produce an array attribute carrying the element count and
                // element size; all other templates produce a scalar attribute of that size.
                if (fbVariable.Template is VariableArrayTemplate arrayTemplate)
                {
                    var parameter = VariableParameterTypes.Default;
                    var attribute = VariableAttribute.AsArray(arrayTemplate.Elements.Count, variableSize, parameter);
                    return attribute;

                }

                return new VariableAttribute(variableSize, VariableParameterTypes.Default);
            }

            bool ShouldConvertOutputValue(BaseVariable variableInfo)
            {
                return variableInfo is DeviceArrayVariable arrayVariable &&
                    arrayVariable.Template.ValueType == VariableType.Boolean;
            }

            BaseVariable CreateVariableInfo(int variableIndex, PortDataType portDataType)
            {
                if (portDataType is ArrayPortDataType arrayPort)
                    return program.CreateArrayVariable(variableIndex, arrayPort.ArrayType, StorageType.Private);

                return program.CreateVariable(variableIndex, portDataType.DataType, StorageType.Private);
            }

            void ConvertByteToBoolean(BaseVariable variableInfo)
            {
                var deviceArrayVariable = variableInfo as DeviceArrayVariable
                    ?? throw new InvalidOperationException();

                var elementConvertor = new ElementThatConvertBoolean32ArrayToBoolean(deviceArrayVariable.Elements.Count);
                elementConvertor.Build(program, null, null);
            }
        }
    }
}
