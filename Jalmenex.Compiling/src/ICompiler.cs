using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.Compiling
{
    /// <summary>
    /// The compiler as the elements that it builds see it: it puts the code that takes the values
    /// of inputs into the program, keeps the elements that have errors and tells whether and how
    /// long the simulator runs.
    /// </summary>
    public interface ICompiler
    {
        /// <summary>
        /// Code that sets the variable from the bit of the input with the given global index.
        /// </summary>
        void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex globalVariableIndex, ProgramCode program, ISynchronizationContext context);

        /// <summary>
        /// Code that takes the value of the input with the given global index into the variable.
        /// </summary>
        void AddInputValuePullingCode(BaseVariable variable, GlobalVariableIndex globalVariableIndex, ProgramCode program, ISynchronizationContext context);

        void AddElementWithError(IBuildingElement element, ClassError category);

        /// <summary>
        /// True while the program is built for the simulator.
        /// </summary>
        bool GetSimulatorModeEnabled();

        /// <summary>
        /// Time that the simulation has run.
        /// </summary>
        TimeSpan GetSimulatorTime();
    }
}
