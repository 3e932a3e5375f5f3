/*
 * Lazily created singleton that converts an array's total byte size into the number of stack cells
 * it occupies, rounding any partial cell up to a whole one.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class StackCellsForArrayCalculator
    {
        private static StackCellsForArrayCalculator _instance;

        public static StackCellsForArrayCalculator Instance
        {
            get
            {
                return _instance ?? (_instance = new StackCellsForArrayCalculator());
            }
        }

        private StackCellsForArrayCalculator()
        {
        }

        public int GetStackCellsCount(ArrayType arrayType, ProgramCode code)
        {
            return GetStackCellsCount(arrayType.ElementType, arrayType.GetLength(), code.Stack.CellSize);
        }

        public int GetStackCellsCount(VariableType elementType, int arrayLength, int stackCellSize)
        {
            // Example: 5 elements of a type whose SizeOf is 2, in 4-byte cells, give 10 / 4 = 2.5,
            // which rounds up to 3 cells.
            return (int)Math.Ceiling(((double)(arrayLength * Architecture.SizeOf(elementType))) / stackCellSize);
        }
    }
}
