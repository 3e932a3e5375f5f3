namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// Shows the simulated variables in the editor of a source file that is opened during the
	/// simulation.
	/// </summary>
	public interface ISwitchEditorToSimulationModeService
	{
		void SwitchToSimulationMode(string sourceFileId);
	}
}
