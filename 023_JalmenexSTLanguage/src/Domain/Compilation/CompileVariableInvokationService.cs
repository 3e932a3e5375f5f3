/*
 * Emits the operations that load a variable's value into a network's operation collection.
 * Variables that belong to a function block template are loaded by their index with LoadI or
 * RLoadI. Other variables are read from the stack. Stack positions come from the stack-position
 * repository plus the collection's current StackDelta, so the emitted offsets depend on the
 * operations already added when each method runs. Function block instances are loaded by their
 * instance id first. An access to a member from outside then adds LoadIEx, and an instance as a
 * whole adds a FunctionBlockInstanceOperation.
 */
using Jalmenex.STLanguage.Backend;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using StParser;
using StParser.Expressions;
using StParser.Types;
using System;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    internal class CompileVariableInvokationService
    {
        private readonly IVariableArrayRangeRepository _variableArrayRangeRepo;
        private readonly IStackLocatedVariableRepository _stackLocatedVariableRepo;
        private readonly INetworkLocatedFunctionBlockRepository _networkLocatedFunctionBlockRepo;

        internal CompileVariableInvokationService(
            IVariableArrayRangeRepository variableArrayRangeRepo,
            IStackLocatedVariableRepository stackLocatedVariableRepo,
            INetworkLocatedFunctionBlockRepository networkLocatedFunctionBlockRepo)
        {
            _variableArrayRangeRepo = variableArrayRangeRepo;
            _stackLocatedVariableRepo = stackLocatedVariableRepo;
            _networkLocatedFunctionBlockRepo = networkLocatedFunctionBlockRepo;
        }

        /// <summary>
        /// The FunctionBlockTemplateVariable case must stay ahead of the general Variable case,
        /// because the latter matches any remaining non-null Variable.
        /// </summary>
        internal void Compile(Variable variable, ISyntaxNode node, NetworkOperationsCollection networkOperations, ProgramNetwork programNetwork)
        {
            string variableName = variable.Name;

            void CompileStackVariable()
            {
                // An array is copied as a whole. MultiPush reserves size slots, then StackToStack
                // copies size values from the array's start position to offset 0.
                if (_variableArrayRangeRepo.ContainsByVariableName(variableName, programNetwork))
                {
                    // Sizes and stack positions are cast to ushort without checks, so they must
                    // lie in 0 to 65535.
                    ushort size = (ushort)_variableArrayRangeRepo.GetArraySizeByVariableName(variableName, programNetwork);
                    networkOperations.Add(new PrefixOperation(OpCode.MultiPush, size, size, node.Line));

                    // StackDelta is read after MultiPush has been added, so the start offset
                    // reflects the collection including that operation.
                    ushort startRange = (ushort)(_stackLocatedVariableRepo.GetStackPosition(variableName, programNetwork) + networkOperations.StackDelta);
                    networkOperations.Add(new MultiargPrefixOperation(OpCode.StackToStack, new ushort[] { startRange, 0, size }, 0, node.Line));
                }
                else
                {
                    // For example, a variable at stack position 3 with a StackDelta of 2 gives
                    // SGet 5 with a count of 1.
                    ushort stackPosition = (ushort)(_stackLocatedVariableRepo.GetStackPosition(variableName, programNetwork) + networkOperations.StackDelta);
                    networkOperations.Add(new PrefixOperation(OpCode.SGet, stackPosition, 1, node.Line));
                }
            }

            void CompileFunctionBlockVariable(FunctionBlockTemplateVariable functionBlockVariable)
            {
                // The count is the array length for an array member and 1 for a scalar.
                int size = functionBlockVariable.Type is ArrayType fbArray ? fbArray.GetLength() : 1;
                networkOperations.Add(new AttributedOperation(OpCode.LoadI, VariableAttribute.FromType(functionBlockVariable.Type, VariableParameterTypes.Untyped), (ushort)functionBlockVariable.Index, size, node.Line));
            }

            switch (variable)
            {
                case FunctionBlockTemplateVariable fbVariable:
                    CompileFunctionBlockVariable(fbVariable);
                    return;
                case Variable _:
                    CompileStackVariable();
                    return;
            }

            // Reached only when variable is null, since a type pattern never matches null.
            throw new NotSupportedException();
        }

        internal void CompileByArrayIndexExpression(ArrayIndexInvocationExpression aie, ProgramEnvironment environment, ProgramNetwork programNetwork, NetworkOperationsCollection networkOperations)
        {
            // Throws CompilationException if the array's variable is not declared in the
            // environment.
            var variable = environment.GetVariable(aie.Variable.Name) ?? throw new CompilationException();

            void CompileStackVariable()
            {
                ushort stackPosition = (ushort)(_stackLocatedVariableRepo.GetStackPosition(aie.Name, programNetwork) + networkOperations.StackDelta);
                var attribute = VariableAttribute.FromType(variable.Type, VariableParameterTypes.Untyped);
                // Unlike Compile, the position here is looked up by aie.Name, and the count
                // argument is 0.
                networkOperations.Add(new AttributedOperation(OpCode.RsGet, attribute, stackPosition, 0, aie.Line));
            }

            void CompileFunctionBlockVariable(FunctionBlockTemplateVariable fbVariable)
            {
                networkOperations.Add(new AttributedOperation(OpCode.RLoadI, VariableAttribute.FromType(fbVariable.Type, VariableParameterTypes.Untyped), (ushort)fbVariable.Index, 0, aie.Line));
            }

            switch (variable)
            {
                case FunctionBlockTemplateVariable fbVariable:
                    CompileFunctionBlockVariable(fbVariable);
                    return;
                case Variable _:
                    CompileStackVariable();
                    return;
            }

            throw new NotSupportedException();
        }

        internal void CompileFunctionBlockVariableOutside(VariableAsFunctionBlockInstance variableAsFbInstance, FunctionBlockTemplateVariable fbVariable, ISyntaxNode node, NetworkOperationsCollection networkOperations)
        {
            // The instance id must be loaded before LoadIEx, which follows it.
            LoadFbInstanceId(variableAsFbInstance, node, networkOperations);

            // Here the extra count is length minus one, so an array of 10 gives 9 and a scalar
            // gives 0. This differs from Compile, which uses length or 1.
            int fbVariableSize = fbVariable.Type is ArrayType fbArray ? fbArray.GetLength() - 1 : 0;
            networkOperations.Add(new AttributedOperation(OpCode.LoadIEx, VariableAttribute.FromType(fbVariable.Type, VariableParameterTypes.Untyped), (ushort)fbVariable.Index, fbVariableSize, node.Line));
        }

        internal void CompileVariableAsFunctionBlockInstance(VariableAsFunctionBlockInstance variable, ISyntaxNode node, NetworkOperationsCollection networkOperations, ProgramNetwork programNetwork)
        {
            LoadFbInstanceId(variable, node, networkOperations);
            // The network number is passed along with the instance that was just loaded.
            networkOperations.Add(new FunctionBlockInstanceOperation(programNetwork.Number, node.Line));
        }

        internal static void LoadFbInstanceId(VariableAsFunctionBlockInstance variableAsFbInstance, ICodeElement node, NetworkOperationsCollection networkOperations)
        {
            // The instance id is loaded as an Int with a count of 1, using the instance variable's
            // index.
            networkOperations.Add(new AttributedOperation(OpCode.LoadI, VariableAttribute.FromType(StType.Int, VariableParameterTypes.Untyped), (ushort)variableAsFbInstance.Index, 1, node.Line));
        }
    }
}
