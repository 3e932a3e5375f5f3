/*
 * Compiles a copy between two variables given by index and has no outputs. The source variable
 * must already exist, and the destination is created on demand with the source's value type.
 */
using System;

using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using pe = ProgramRelayFBD.Properties;
using Jalmenex.General;

namespace ProgramRelayFBD
{
    public sealed class ElementThatCopyToVariableByIndex : Element
    {
        private readonly int _source;
        private readonly int _destination;

        /// <summary>
        /// The parameterless constructor leaves both indexes at 0.
        /// </summary>
        public ElementThatCopyToVariableByIndex() { }
        public ElementThatCopyToVariableByIndex(int sourIndex, int destIndex)
        {
            _source = sourIndex;
            _destination = destIndex;
        }
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // A missing source stops compilation with an internal compiler error. Otherwise a
            // Plus1 constant carrying the source id is built, and the simulator's Plus1 method
            // receives the variable object.
            var sourceVariable = program.GetVariable(_source) ?? throw new CompilerException(pe.Resources.VariableNotFound, ClassError.InternalCompilerError);
            ConstantElement<int>.Create(FB.Plus1, sourceVariable.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[FB.Plus1].Invoke(program, new object[] { sourceVariable });

            // The source must be resolved first, because its value type is needed here. The Minus1
            // steps below mirror the Plus1 steps for the destination.
            var destinationVariable = program.GetVariable(_destination) ??
                program.CreateVariable(_destination, sourceVariable.Template.ValueType, StorageType.Auto);
            ConstantElement<int>.Create(FB.Minus1, destinationVariable.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[FB.Minus1].Invoke(program, new object[] { destinationVariable });

        }
        /// <summary>
        /// With source 3 and destination 5, this gives "COPY from VariableWithIndex = 3 to
        /// VariableWithIndex = 5".
        /// </summary>
        public override string ToString()
        {
            return $"COPY from VariableWithIndex = {_source} to VariableWithIndex = {_destination}";
        }
        protected override int GetOutputCount()
        {
            return 0;
        }
    }
}
