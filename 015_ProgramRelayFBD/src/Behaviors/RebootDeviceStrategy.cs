using System;
using System.IO;
using System.Threading;
namespace ProgramRelayFBD.Behaviors
{
	internal sealed class RebootDeviceStrategy : IRebootDeviceStrategy
	{
		/// <summary>
		/// Unlike the USB variant this does not close the port first. Each attempt, failed or
		/// throwing, is followed by the one-second wait.
		/// </summary>
		public bool WaitingReboot(Device device, int time, WaitHandle wait)
		{
			string strDev = device.Dev.Value;
			while (time-- >= 0)
			{
				try
				{
					string strDevCoroutine;
					if (device.TestConnection(out strDevCoroutine) && string.Equals(strDev, strDevCoroutine, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
				catch (ArgumentException)
				{
				}
				catch (IOException)
				{
				}
				catch (InvalidOperationException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}

				if (wait != null)
				{
					if (wait.WaitOne(1000, false))
					{
						return true;
					}
				}
				else
				{
					Thread.Sleep(1000);
				}
			}
			return false;
		}
	}
}
