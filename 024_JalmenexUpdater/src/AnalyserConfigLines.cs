/*
 * Parses update config lines into Parameter objects appended to the caller's list. Each line is
 * one record of semicolon-separated key: value entries. A File entry creates the Parameter from
 * its name, hash and flags, and later entries on the same line fill it in.
 */
namespace Jalmenex.Updater;

/// <summary>
/// Отвечает за анализ и обработку содержимого файла конфигурации с целью определения и выполнения действий по обновлению приложения.
/// </summary>
internal sealed class AnalyserConfigLines
{
	private AnalyserConfigLines()
	{
	}

	internal static void Analysis(IEnumerable<string> lines, IList<Parameter> parameters)
	{
		foreach (string line in lines)
		{
			Parameter? param = null;
			// Keys match case-insensitively and unknown keys are ignored. Each entry splits at its
			// first colon only, so values may contain colons, as in "File: app.exe 1A2B
			// PostExecutable; CommandArguments: /s".
			foreach (string entry in line.Split(';'))
			{
				string[] parts = entry.Trim().Split(new[] { ':' }, 2);
				if (parts.Length < 1)
				{
					throw new InvalidOperationException("Один аргумент обязателен.");
				}

				string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
				switch (parts[0].ToLower())
				{
					case "file":
						if (parts.Length < 2 || string.IsNullOrEmpty(parts[1]))
						{
							throw new UpdaterException(Properties.Resources.String7);
						}

						param = new Parameter(arg);
						break;
					case "version":
						// File must come before every other key on its line.
						if (param is null)
						{
							throw new UpdaterException(Properties.Resources.String9);
						}

						param.Version = arg;
						break;
					case "filecomparison":
						if (param is null)
						{
							throw new UpdaterException(Properties.Resources.String9);
						}

						param.FileComparison = arg;
						break;
					case "commandarguments":
						if (param is null)
						{
							throw new UpdaterException(Properties.Resources.String9);
						}

						// CommandArguments is accepted only when the flags parsed from File
						// include PostExecutable.
						if ((param.Flags & Flags.PostExecutable) == Flags.None)
						{
							throw new UpdaterException(Properties.Resources.String10);
						}

						param.CommandArguments = arg;
						break;
					case "sourcefilename":
						if (param is null)
						{
							throw new UpdaterException(Properties.Resources.String9);
						}

						param.SourceFileName = arg;
						break;
					case "disabled":
						if (param is null)
						{
							throw new UpdaterException(Properties.Resources.String9);
						}

						// Convert.ToBoolean accepts only true or false, ignoring case.
						param.CheckDisabled = Convert.ToBoolean(arg);
						break;
				}
			}

			// A line with no File entry adds nothing.
			if (param is not null)
			{
				parameters.Add(param);
			}
		}
	}
}
