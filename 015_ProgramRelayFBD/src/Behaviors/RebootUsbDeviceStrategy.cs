/*
 * Waits for a USB device to return after a reboot: it closes the port, pauses five seconds, then
 * polls the connection about once a second until the device reports its original identifier.
 */
using System;
using System.IO;
using System.Threading;

namespace ProgramRelayFBD.Behaviors
{
	internal sealed class RebootUsbDeviceStrategy : IRebootDeviceStrategy
	{
		/// <summary>
		/// Makes time + 1 attempts, so 3 gives 4. Returns true on a case-insensitive identifier
		/// match or when wait is signalled, and false once attempts run out.
		/// </summary>
		public bool WaitingReboot(Device device, int time, WaitHandle wait = null)
		{
			string strDev = device.Dev.Value;
			// Failures while closing are ignored, and in that case the five-second pause is
			// skipped.
			try
			{
				device.ClosePort();
				Thread.Sleep(5000);
			}
			catch (InvalidOperationException)
			{
			}
			catch (IOException)
			{
			}

			while (time-- >= 0)
			{
				try
				{
					string strDevCurrent;
					if (device.TestConnection(out strDevCurrent) && string.Equals(strDev, strDevCurrent, StringComparison.OrdinalIgnoreCase))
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
