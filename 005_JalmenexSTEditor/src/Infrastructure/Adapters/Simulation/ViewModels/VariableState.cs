namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	/// <summary>
	/// How a simulated variable is marked in the grid.
	/// </summary>
	public enum VariableState
	{
		Default,
		ChangedByUser,
		PartiallyFixed,
		Fixed
	}
}
