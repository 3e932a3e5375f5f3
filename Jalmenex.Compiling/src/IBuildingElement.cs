using Jalmenex.ProgrammableRelay;

namespace Jalmenex.Compiling
{
    /// <summary>
    /// A part of the program that puts its code into the program when it is built. The simulation
    /// builds the code of its inputs before it and of its outputs after it.
    /// </summary>
    public interface IBuildingElement
    {
        void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context);

        void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context);

        void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context);
    }
}
