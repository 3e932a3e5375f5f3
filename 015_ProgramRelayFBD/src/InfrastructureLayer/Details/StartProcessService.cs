/*
 * Launches a file through the operating system shell, passing each non-null argument in quotes.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using ProgramRelayFBD.InfrastructureLayer.Adapters;

	public class StartProcessService : IStartProcessService
	{
		public void StartProcess(string fileName, params string[] arguments)
		{
			ProcessStartInfo process = new ProcessStartInfo(fileName) { UseShellExecute = true };

			IEnumerable<string> argumentList = StripArguments(arguments);
			// Each argument is wrapped in quotes with inner quotes backslash-escaped; for example
			// {"a b", null, "x\"y"} becomes "a b" "x\"y".
			process.Arguments = string.Join(" ", argumentList.Select(argument => "\"" + argument.Replace("\"", "\\\"") + "\""));

			Process.Start(process);
		}

		private static IEnumerable<string> StripArguments(string[] args)
		{
			// A null array yields no arguments; null items are dropped.
			return (args?.Where(item => item != null) ?? Enumerable.Empty<string>());
		}
	}
}
