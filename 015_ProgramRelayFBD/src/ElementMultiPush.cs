/*
 * Emits a multi-push functional block into the relay program. The count N is written into the code
 * as a 16-bit data word ahead of the block opcode. The simulator's handler for the same block is
 * then run with N, so simulation follows the code just emitted.
 */
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using System;
using static Simulator.Methods;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент "Многократный push" - используется для вставки в стек N значений из нулевой ячейки стека.
    /// </summary>
    internal sealed class ElementMultiPush : Element
    {
        public ElementMultiPush() { }

        public ElementMultiPush(int stackCellsCount)
        {
            _stackCellsCount = stackCellsCount;
            typeFB = FB.MultiPush;
        }

        private readonly int _stackCellsCount;

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The count is written as two bytes in machine byte order, so N = 3 becomes bytes 03
            // 00 on a little-endian machine.
            program.AddDataToCode(BitConverter.GetBytes((ushort)_stackCellsCount));
            program.AddFunctionalBlockToCode(FB.MultiPush);
            Blocks[FB.MultiPush](program, _stackCellsCount);
        }

        public override string ToString()
        {
            return $"{typeFB}, N = {_stackCellsCount}";
        }
    }
}
