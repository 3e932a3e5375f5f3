using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD
{
	public partial class DrawingView
	{
		/// <summary>
		/// True while the scheme of the view is simulated.
		/// </summary>
		public bool IsEnabledSimulator =>
			(ServiceManager.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService)?.Enabled ?? false;
	}
}
