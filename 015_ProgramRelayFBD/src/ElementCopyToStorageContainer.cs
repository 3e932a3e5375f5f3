/*
 * Program element that emits code for a temporary variable and a network variable. It emits the
 * temporary's ADDRESS, then a lazily filled slot for the network variable's address, a tolerance
 * constant, GETVARIABLEARRAY, VALUE and DROP. Each emitted block is also invoked through
 * Methods.Blocks. The lazy slot lets the network variable's address be read only when the program
 * resolves lazy code, not while this element builds.
 */
using System;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Simulator;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    internal sealed class ElementCopyToStorageContainer : Element
    {
        private readonly BaseVariableInfo _variableDescriptor;
        private readonly int _tempVariableIndex;
        private readonly object _tolerance;

        public ElementCopyToStorageContainer(BaseVariableInfo variableDescriptor, int tempVariableIndex, object tolerance)
        {
            _variableDescriptor = variableDescriptor;
            _tempVariableIndex = tempVariableIndex;
            _tolerance = tolerance;
        }

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, Jalmenex.Compiling.ISynchronizationContext context)
        {
            var networkVariable = _variableDescriptor.GetRealVariable(program);
            var type = _variableDescriptor.TypeVariable;
            
            var functions = Methods.Blocks;
            var tempVariable = program.GetVariable(_tempVariableIndex);
            ConstantElement<int>.Create((int)FB.ADDRESS, tempVariable.Id).Build(program, compiler, context);
            functions[FB.ADDRESS].Invoke(program, tempVariable);
            // The slot sits at the current code size. The address is read inside the delegate, not
            // here, so it is taken when the lazy code is produced.
            program.AddLazyCode(program.GetCodeSize(), () =>
            {
                var variableAddress = networkVariable.Address;
                // An address of -1 means none has been assigned, so the lazy code cannot be
                // produced.
                if (variableAddress == -1)
                    throw new CompilerException();
                return GenerateCodeFromVariableAddress(variableAddress, program.Generator);
            });

            program.Stack.PushValue(Methods.NullBytes);
            // Four bytes either way. For example, a FLOAT variable with tolerance 0.5 stores the
            // single 0.5. Any other type stores a uint32: a tolerance of 3 gives 3, 0.5 rounds to
            // even and gives 0, and a negative value throws OverflowException.
            var toleranceBytes = (type == VariableType.FLOAT)
                ? BitConverter.GetBytes(Convert.ToSingle(_tolerance))
                : BitConverter.GetBytes(Convert.ToUInt32(_tolerance));
            program.AddConstantBlockToCode(toleranceBytes);
            functions[FB.GETVARIABLEARRAY].Invoke(program, toleranceBytes);

            // The VALUE block is emitted with a null constant; the network variable is given only
            // to the Methods.Blocks invocation.
            ConstantElement<object>.Create((int)FB.VALUE, null).Build(program, compiler, context);
            functions[FB.VALUE].Invoke(program, networkVariable);

            program.AddFunctionalBlockToCode(FB.DROP);
            functions[FB.DROP].Invoke(program);
        }

        /// <summary>
        /// Builds a throwaway ProgramCode on the same generator that holds only the 4-byte address
        /// constant. Its code is returned, so the address is encoded like any other constant block.
        /// </summary>
        private static IEnumerable<int> GenerateCodeFromVariableAddress(int variableAddress, Generator generator)
        {
            var newProgram = new ProgramCode(generator);
            newProgram.AddConstantBlockToCode(BitConverter.GetBytes(variableAddress));
            return newProgram.GetCode();
        }

        public override string ToString()
        {
            return string.Format("COPY from {0} to \"{1}\"", _tempVariableIndex, _variableDescriptor);
        }
        
        protected override int GetOutputCount()
        {
            return 0;
        }
    }
}
