/*
 * Declares how the simulation drives the editors: showing each file's function or function-block
 * variables with their array element tags, updating and resetting the shown values, and switching
 * modes.
 */
using System.Collections.Generic;
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.ApplicationLayer
{
    /// <summary>
    /// Shows the simulated values in the editors.
    /// </summary>
    public interface ISimulationEditor
    {
        void ShowSimulationFunctionVariableElements(IEnumerable<SimulatedFunctionVariableData> functionVariables, IEnumerable<ArrayElementTagData> arrayElementInvocations, string sourceFileId);
        void ShowSimulationFbVariableElements(IEnumerable<SimulatedFbVariableData> functionBlockVariables, IEnumerable<ArrayElementTagData> arrayElementInvocations, string sourceFileId);
        /// <summary>
        /// The data carries its own source file id, so none is passed separately.
        /// </summary>
        void UpdateDisplayedVariableValues(SimulationVariablesValueData variablesData);
        void ResetDisplayedVariableValues(string sourceFileId);
        /// <summary>
        /// The service passed in handles source files that are opened while the simulation runs.
        /// </summary>
        void SwitchToSimulationMode(ISwitchEditorToSimulationModeService switchEditorToSimulationModeService);
        void SwitchToEditorMode();
    }
}
