/*
 * Static helpers that collect system details: the OS version string, the processor name via WMI,
 * the runtime's file version and the pixel size of each screen.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Management;
	using System.Reflection;
	using System.Windows.Forms;

	public class SystemInfoService
	{
		public static string GetOsVersion()
		{
			return System.Environment.OSVersion.VersionString;
		}

		public static string GetCpuName()
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
			{
				// Takes the first Win32_Processor result; if the query returns none, the method
				// returns null.
				return searcher.Get().OfType<ManagementObject>().FirstOrDefault()?["Name"].ToString();
			}
		}

		public static string GetFrameworkVersion()
		{
			// Reads the file version of the assembly holding System.Object, falling back to
			// Environment.Version when that attribute is absent.
			return typeof(object).Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)
				.OfType<AssemblyFileVersionAttribute>().FirstOrDefault()?.Version ?? System.Environment.Version.ToString();
		}

		public static List<(int Width, int Height)> GetScreensResolution()
		{
			// Bounds gives the full screen size, including areas such as the taskbar, in
			// Screen.AllScreens order.
			return Screen.AllScreens.Select(screen => (screen.Bounds.Width, screen.Bounds.Height)).ToList();
		}
	}
}
