using System;
using Jalmenex.STLanguage.Domain.Simulation;

namespace Jalmenex.STLanguage.Application.Compilation
{
    /// <summary>
    /// The compiled program, as the editor's services use it.
    /// </summary>
    public interface ICompilationModule
    {
        /// <summary>
        /// Runs one step of the function block compiled from the source file for the instance,
        /// reading and writing the instance variables in the repository.
        /// </summary>
        void SimulateFunctionBlock(
            string sourceFileId,
            ISimulationVariableRepository simulationVariableRepo,
            int functionBlockInstanceId,
            uint currentTime,
            DateTime currentDateTime);
    }
}
