/*
 * Wraps a one-shot System.Threading.Timer for the simulation: each Start or UpdateDueTime arms a
 * single tick after TimerInterval milliseconds, since the period is Timeout.Infinite. TimerEnabled
 * exposes a flag set by Start and cleared by Stop.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System;
	using System.Threading;
	using ProgramRelayFBD.ApplicationLayer.Simulation;

	internal class SimulationTimer : ISimulationTimer, IDisposable
	{
		private Timer _timer;
		private byte _timerEnabled;
		
		public bool TimerEnabled => Thread.VolatileRead(ref _timerEnabled) != 0;

		public int TimerInterval { get; set; } = 100;
		
		public void RegisterNewCallback(Action callback)
		{
			// RegisterNewCallback must run before Start or UpdateDueTime, otherwise _timer is
			// null; the timer created here stays idle until Change arms it.
			_timer = new Timer(_ => callback());
		}
		
		public void Start()
		{
			Thread.VolatileWrite(ref _timerEnabled, 1);
			_timer.Change(TimerInterval, Timeout.Infinite);
		}
		
		public void Stop()
		{
			Thread.VolatileWrite(ref _timerEnabled, 0);
		}
		
		public void UpdateDueTime()
		{
			int updateTimerInterval = -1;
			Interlocked.Exchange(ref updateTimerInterval, TimerInterval);
			_timer.Change(TimerInterval, Timeout.Infinite);
		}

		public void Dispose()
		{
			this._timer?.Dispose();
		}
	}
}
