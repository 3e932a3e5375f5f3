/*
 * Program element that emits code for a copy between a temporary variable, selected by index, and
 * the variable resolved from a BaseVariableInfo. It emits an ADDRESS constant carrying the
 * temporary variable's id, then a COPY constant carrying the resolved variable's id. After each
 * emitted constant, the matching Methods.Blocks entry is invoked on the program with the same
 * variable.
 */
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Simulator;

namespace ProgramRelayFBD
{
    internal sealed class ElementCopyFromVariableInfo : Element
    {
        private readonly BaseVariableInfo _variableInfo;
        private readonly int _tempVariableIndex;

        public ElementCopyFromVariableInfo(BaseVariableInfo variableInfo, int tempVariableIndex)
        {
            _variableInfo = variableInfo;
            _tempVariableIndex = tempVariableIndex;
        }

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, Jalmenex.Compiling.ISynchronizationContext context)
        {
            BaseVariable tempVariable = program.GetVariable(_tempVariableIndex);
            // An index that does not resolve to a variable stops compilation with the
            // VariableNotFound message.
            if (tempVariable == null)
                throw new CompilerException(Properties.Resources.VariableNotFound);
            ConstantElement<int>.Create((int)FB.ADDRESS, tempVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.ADDRESS].Invoke(program, tempVariable);

            var realVariable = _variableInfo.GetVariable(program);
            ConstantElement<int>.Create((int)FB.COPY, realVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.COPY].Invoke(program, realVariable);
        }

        public override string ToString()
        {
            return string.Format("COPY from {0} to \"{1}\"", _tempVariableIndex, _variableInfo);
        }

        /// <summary>
        /// The element leaves no outputs for the elements that follow it.
        /// </summary>
        protected override int GetOutputCount()
        {
            return 0;
        }
    }
}
