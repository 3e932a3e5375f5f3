/*
 * An element that writes a MultyDrop block into the program. It writes a two-byte cell count, then
 * the block code, then runs the simulator's block handler for that type with the same count.
 */
using System;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    internal sealed class ElementMultiDrop : Element
    {
        private readonly int _stackCellsCount;

        /// <summary>
        /// The parameterless constructor leaves the count at zero and does not set typeFB.
        /// </summary>
        public ElementMultiDrop()
        {
        }
        
        public ElementMultiDrop(int stackCellsCount)
        {
            _stackCellsCount = stackCellsCount;
            typeFB = FB.MultyDrop;
        }

        #region overried Element methods
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The count is cast to ushort and written before the block code. The handler below
            // receives the full int.
            program.AddDataToCode(BitConverter.GetBytes((ushort) _stackCellsCount));

            program.AddFunctionalBlockToCode(typeFB);

            Methods.Blocks[typeFB](program, _stackCellsCount);
        }

        public override String ToString()
        {
            return $"{typeFB}, N = {_stackCellsCount}";
        }
        #endregion
    }
}
