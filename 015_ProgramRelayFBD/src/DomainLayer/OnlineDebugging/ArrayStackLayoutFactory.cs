/*
 * Chooses how many elements of a given type share one stack cell and builds the matching
 * ArrayStackLayout: four Bool elements per cell, or one Float, Dword or Int per cell; any other
 * type throws NotSupportedException.
 */
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayStackLayoutFactory : IArrayStackLayoutFactory
    {
        private readonly int _stackCellSize;

        /// <summary>
        /// The size is not checked here; ArrayStackLayout rejects a bad size when Create runs, e.g.
        /// a 6-byte cell for Bool, since 6 % 4 != 0.
        /// </summary>
        public ArrayStackLayoutFactory(int stackCellSize)
        {
            _stackCellSize = stackCellSize;
        }

        public ArrayStackLayout Create(VariableType elementType)
        {
            // With 4-byte cells, Bool elements get 1 byte each and the other supported types get
            // 4.
            return elementType switch
            {
                VariableType.Bool =>
                    new ArrayStackLayout(_stackCellSize, 4),

                VariableType.Float =>
                    new ArrayStackLayout(_stackCellSize, 1),

                VariableType.Dword =>
                    new ArrayStackLayout(_stackCellSize, 1),

                VariableType.Int =>
                    new ArrayStackLayout(_stackCellSize, 1),

                _ =>
                    throw new NotSupportedException(nameof(elementType))
            };
        }
    }
}
