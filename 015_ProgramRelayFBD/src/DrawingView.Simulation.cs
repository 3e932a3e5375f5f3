/*
 * Gives the rest of the program control of the scheme's simulation. Most members pass through to
 * the DrawingSimulationService registered with the view, to the presenter, or to a separate timer
 * that drives the simulation. GetSimulatorService throws InvalidOperationException when no such
 * service is registered, while IsEnabledSimulator reports false instead. Starting and stopping the
 * mode keep the document's modified flag as it was before.
 */
using System;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;

namespace ProgramRelayFBD
{
	public partial class DrawingView : IViewSimulation
	{
		private readonly ISimulationTimer _simulationTimer;

		/// <summary>
		/// True while the scheme of the view is simulated.
		/// </summary>
		public bool IsEnabledSimulator =>
			(ServiceManager.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService)?.Enabled ?? false;

		bool IViewSimulation.IsSimulatorEnabled => IsEnabledSimulator;

		/// <summary>
		/// True only while the simulation is on and its timer is running at the same time.
		/// </summary>
		public bool IsTimerSimulatorEnabled => IsEnabledSimulator && _simulationTimer.TimerEnabled;

		public int SimulationTimerInterval => _simulationTimer.TimerInterval;

		public uint ValueCycleMsWithScale => GetSimulatorService().ValueCycleMsWithScale;

		public ScaleTimeCycle ScaleTimeCycle
		{
			get => GetSimulatorService().ScaleTimeCycle;
			set => GetSimulatorService().ScaleTimeCycle = value;
		}

		public uint MaxTimeCycleWithScale => GetSimulatorService().MaxTimeCycleWithScale;

		public ICycleTimeArbiter ElementWithMinCycleTime => GetSimulatorService().ElementWithMinCycleTime;

		public uint ValueCycleMs
		{
			get => GetSimulatorService().ValueCycleMs;
			set => GetSimulatorService().ValueCycleMs = value;
		}

		public TimeSpan CurrentTime => GetSimulatorService().CurrentTime;

		/// <summary>
		/// The simulation service that the container of the view gave it.
		/// </summary>
		public DrawingSimulationService GetSimulatorService()
		{
			// Every member here except the IsEnabledSimulator properties reaches the service
			// through this method, so each of them throws when the service is absent.
			return ServiceManager.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService
				?? throw new InvalidOperationException();
		}

		public DateTime GetCurrentDateTime() => GetSimulatorService().GetCurrentDateTime();

		/// <summary>
		/// Compiles the scheme and starts its simulation with value shapes on the elements, which
		/// leave the document as modified as it was; the simulation's clock starts at the time of
		/// the computer.
		/// </summary>
		public async Task EnableModeSimulatorAsync(IFormView mainForm)
		{
			var document = (DrawingDocument)Document;
			// Captured before StartSimulation adds value shapes and written back once it
			// completes, so the display shapes do not mark the document changed.
			var modified = document.IsModified;
			// Cleared first, because the compiler built for this start reads the scheme as it is
			// now.
			IsNeedResetSimulator = false;
			// The simulated clock starts from the computer's current time.
			mainForm.GetSimulatorDateTimeProvider().ResetTo(DateTime.Now);
			await _presenter.StartSimulation(GetSimulatorService(), document, document.CreateCompiler(this),
				new AddValueShapesService(this), mainForm.Window);
			EnableVisualizationTool(false);
			document.IsModified = modified;
		}

		public async Task ResetSimulator(IFormView mainForm)
		{
			var document = (DrawingDocument)Document;
			await _presenter.ResetSimulation(GetSimulatorService(), document, document.CreateCompiler(this));
			// Cleared only after the reset completes, so the flag stays set if the reset throws.
			IsNeedResetSimulator = false;
		}

		public void DisableModeSimulator()
		{
			var modified = Document.IsModified;
			_presenter.DisableSimulationMode(GetSimulatorService(), (DrawingDocument)Document);
			EnableVisualizationTool(true);
			Document.IsModified = modified;
		}

		public void PauseSimulator() => _presenter.PauseSimulator();

		public Task RunSimulateStep() => GetSimulatorService().RunSimulateStep();

		public void StartRuntimeModeSimulator() => _presenter.StartRuntimeModeSimulator();

		public void ChangeSimulationTimerInterval(int newSimulationTimerInterval)
		{
			_simulationTimer.TimerInterval = newSimulationTimerInterval;
		}

		/// <summary>
		/// Only the timer stops; the simulation mode itself stays enabled.
		/// </summary>
		public void StopSimulator() => _simulationTimer.Stop();
	}
}
