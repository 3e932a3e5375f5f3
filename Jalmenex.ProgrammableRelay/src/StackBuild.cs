using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The stack of the device while the program is built: what each block leaves there, so that
    /// the simulation reads the values and the debugger finds the instruction that filled a cell.
    /// </summary>
    public sealed class StackBuild
    {
        private readonly Stack<StackCell> _cells = new Stack<StackCell>();
        private readonly Func<long> _getInstructionCount;

        public StackBuild(int cellSize, Func<long> getInstructionCount)
        {
            if (cellSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(cellSize));
            }

            CellSize = cellSize;
            _getInstructionCount = getInstructionCount ?? throw new ArgumentNullException(nameof(getInstructionCount));
        }

        /// <summary>
        /// Bytes of one cell.
        /// </summary>
        public int CellSize { get; }

        public int Count => _cells.Count;

        public void PushCell(StackCell cell)
        {
            _cells.Push(cell ?? throw new ArgumentNullException(nameof(cell)));
        }

        /// <summary>
        /// Puts the value in a new cell, widened with zeros to whole cells.
        /// </summary>
        public void PushValue(byte[] value, Func<string> description = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var cellValue = new byte[Math.Max(1, (value.Length + CellSize - 1) / CellSize) * CellSize];
            Array.Copy(value, cellValue, value.Length);
            _cells.Push(new StackCell(cellValue, description) { NextInstructionNumber = _getInstructionCount() });
        }

        /// <summary>
        /// Puts the value that the simulation gives the variable.
        /// </summary>
        public void PushVariable(BaseVariable variable, Func<string> description)
        {
            if (variable == null)
            {
                throw new ArgumentNullException(nameof(variable));
            }

            PushValue(VariableValueConverter.Instance.ConvertFrom(variable.Value, variable.Template.ValueType), description);
        }

        public StackCell Pop() => _cells.Pop();

        public StackCell Peek() => _cells.Peek();

        /// <summary>
        /// The cells from the top down.
        /// </summary>
        public IEnumerable<StackCell> GetCells() => _cells;
    }
}
