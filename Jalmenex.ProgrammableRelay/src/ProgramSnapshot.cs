using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The state of a program at one point of its building, for the debugger: the cells of the
    /// stack from the top down.
    /// </summary>
    public sealed class ProgramSnapshot
    {
        public ProgramSnapshot(IEnumerable<StackCell> stackCells)
        {
            StackCells = stackCells.ToList();
        }

        public IReadOnlyList<StackCell> StackCells { get; }
    }
}
