/*
 * Emits program code that merges a two-byte network variable into a four-byte Integer variable at
 * a fixed index: the destination's upper 16 bits are kept and the source value is added to them.
 * BuildToProgram runs four local steps in a fixed order, and each step both adds a block to the
 * code and invokes the matching Methods.Blocks entry. The AND result therefore has to exist before
 * the source is loaded and added, and the sum before it is saved.
 */
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Macroes;
using Simulator;
using System;
namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент, обновляющий значение целевого типа из сетевого регистра младшего ушортного типа.
    /// Старшие два байта целевой переменной сохраняются, к ним прибавляется значение сетевого регистра.
    /// </summary>
    internal sealed class ElementThatUpdateFromNetVariableValue : Element
    {
        private readonly int _destVariableIndex;
        private readonly VariableType _destVariableType;
        private readonly BaseVariableInfo _sourceVariable;
        public ElementThatUpdateFromNetVariableValue() { }
        public ElementThatUpdateFromNetVariableValue(BaseVariableInfo sourceVariable, int destVariableIndex, VariableType destVariableType)
        {
            // Only a source whose model's real type is U16, paired with an Integer destination, is
            // accepted; anything else throws NotSupportedException.
            if (sourceVariable is not INetworkVariableInfo info || info.VariableModel.GetRealVariableType() != VariableType.U16 || destVariableType != VariableType.Integer)
            {
                throw new NotSupportedException();
            }

            // An index of -1, which elsewhere means no intermediate variable, is rejected.
            if (destVariableIndex == -1)
            {
                throw new InvalidOperationException();
            }

            _sourceVariable = sourceVariable;
            _destVariableIndex = destVariableIndex;
            _destVariableType = destVariableType;
        }
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            BaseVariable sourceVariable = _sourceVariable.GetRealVariable(program);
            // If the program has no variable at the stored index yet, the destination is created
            // there as a TemporaryNetworkVariable of the stored type.
            BaseVariable destVariable = program.GetVariable(_destVariableIndex) ?? program.CreateVariable(_destVariableIndex, _destVariableType, StorageType.TemporaryNetworkVariable);

            void LoadLowBytesOfDestVariable()
            {
                // значение интермедиативной переменой в регистр
                ConstantElement<int>.Create(FB.LOAD_BY_ADR, destVariable.Id).Build(program, compiler, context);
                Methods.Blocks[FB.LOAD_BY_ADR].Invoke(program, destVariable);
                // и оставить старшие два байта (AND с 4294901760)
                byte[] fourBytes = BitConverter.GetBytes(4294901760);
                program.AddConstantBlockToCode(fourBytes);
                Methods.Blocks[FB.CONSTANT8].Invoke(program, fourBytes);
                program.AddFunctionalBlockToCode(FB.AND);
                Methods.Blocks[FB.AND].Invoke(program);
            }

            void LoadSourceVariableHighBytes()
            {
                // значение сетевой переменой в регистр
                ConstantElement<int>.Create(FB.LOAD_BY_ADR, sourceVariable.Id).Build(program, compiler, context);
                Methods.Blocks[FB.LOAD_BY_ADR].Invoke(program, sourceVariable);
            }

            void CombineLowAndHighBytes()
            {
                // и прибавить к старшим байтам
                program.AddFunctionalBlockToCode(FB.ADD);
                Methods.Blocks[FB.ADD].Invoke(program);
            }

            void UpdateDestinationVariableValue()
            {
                // и сохранить в нужную переменную
                ConstantElement<int>.Create(FB.SAVE_TO_ADR, destVariable.Id).Build(program, compiler, context);
                Methods.Blocks[FB.SAVE_TO_ADR].Invoke(program, destVariable);
            }

            // Example: destination 0x00051234 ANDed with 0xFFFF0000 gives 0x00050000; adding
            // source 0xABCD gives 0x0005ABCD, which is saved back to the destination.
            LoadLowBytesOfDestVariable();
            LoadSourceVariableHighBytes();
            CombineLowAndHighBytes();
            UpdateDestinationVariableValue();
        }

        public override string ToString()
        {
            return $"Copy from {_sourceVariable.NameVariable} [2 bytes] to temporal variable with Index = {_destVariableIndex} [4 bytes]";
        }
    }
}
