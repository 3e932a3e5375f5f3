using Jalmenex.ProgrammableRelay;

namespace Simulator
{
    /// <summary>
    /// What a block of the program does to the stack of the program: it takes its operands from
    /// the top and leaves its results there, so that the built code and the simulation see the same
    /// cells. The arguments are the operands that the code holds before the block.
    /// </summary>
    public delegate void FunctionalBlock(ProgramCode program, params object[] args);
}
