/*
 * Compiles a copy of one program variable into another, with both chosen by index. It resolves the
 * source variable first. It then emits the source id as a constant and invokes the copy-from
 * block. Next it resolves the destination with the source's value type and emits the matching
 * copy-to constant and block. The element has no outputs.
 */
using System;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    internal sealed class ElementCopyFromVariableIndex : Element
    {
        private readonly int _source;
        private readonly int _destination;

        public ElementCopyFromVariableIndex()
        {
        }

        public ElementCopyFromVariableIndex(int sourIndex, int destIndex)
        {
            _source = sourIndex;
            _destination = destIndex;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var source = program.GetVariable(_source);
            // A missing source variable stops compilation with a compiler error before any code is
            // emitted for this element.
            if (source == null)
                throw new CompilerException(Resources.VariableNotFound, ClassError.Error);
            ConstantElement<int>.Create((int) FB.CopyFrom, source.Id).Build(program, compiler, context);
            Methods.Blocks[FB.CopyFrom].Invoke(program, source);
            // The destination is requested with the source's value type, so both ends of the copy
            // are looked up with the same type.
            var destination = program.GetVariable(_destination, source.Template.ValueType);
            ConstantElement<int>.Create((int) FB.CopyTo, destination.Id).Build(program, compiler, context);
            Methods.Blocks[FB.CopyTo].Invoke(program, destination);
        }

        public override string ToString() => string.Format("COPY from {0} to {1}", _source, _destination);

        protected override int GetOutputCount() => 0;
    }
}
