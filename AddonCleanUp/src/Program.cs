using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace AddonCleanUp;

/// <summary>
/// Удаляет рабочую копию папки расширений, из которой их загружала программа. Программа запускает
/// его, закрываясь (AddOnsInstaller), с аргументами: идентификатор своего процесса и путь к копии.
/// Пока программа работает, загруженные из копии сборки заблокированы, поэтому копия удаляется
/// после её завершения.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		try
		{
			using Process program = Process.GetProcessById(int.Parse(args[0]));
			// Mono's WaitForExit does not wait for a process that is not its child.
			while (!program.HasExited)
			{
				Thread.Sleep(200);
			}
		}
		catch (ArgumentException)
		{
			// Программа уже завершилась.
		}

		try
		{
			Directory.Delete(args[1], true);
			return 0;
		}
		catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
		{
			Console.Error.WriteLine(ex.Message);
			return 1;
		}
	}
}
