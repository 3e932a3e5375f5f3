/*
 * Reads an update list over HTTP from a base address, or from a given stream, into the shared
 * _parameters list, then decides which files need updating and installs them. Run picks files
 * whose local hash or version calls for it, downloads each into the temp folder, checks its MD5,
 * moves it into the target folder and posts progress through the SynchronizationContext captured
 * at construction. Files that fail the hash check are downloaded once more before
 * AllTasksCompleted is raised. UpdateConfig works the other way, writing config text from the
 * files in a folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace Jalmenex.Updater;

/// <summary>
/// Загружает и управляет файлами обновлений, определяемыми конфигурационным файлом.
/// </summary>
public sealed partial class LoaderOfUpdates
{
	private List<Parameter> _parameters;
	private readonly string? _tmpFolder;
	private readonly SynchronizationContext? _context;
	private readonly string? _baseAddress;
	// Статический http-клиент для повторного использования
	private static readonly HttpClient _httpClient = new();

	/// <summary>
	/// Backing delegate for AllTasksCompleted. The add and remove accessors lock _lockEvents, while
	/// FireAllTasksCompleted invokes it without the lock.
	/// </summary>
	private EventHandler<ListEventArgs<Parameter>>? allTasksCompleted;
	private readonly object _lockEvents = new();

	/// <summary>
	/// Возникает когда все задачи обновления завершены.
	/// </summary>
	public event EventHandler<ListEventArgs<Parameter>>? AllTasksCompleted
	{
		add
		{
			lock (_lockEvents)
			{
				allTasksCompleted += value;
			}
		}
		remove
		{
			lock (_lockEvents)
			{
				allTasksCompleted -= value;
			}
		}
	}

	/// <summary>
	/// Создает экземпляр загрузчика обновлений с указанным базовым адресом и временной папкой для хранения файлов обновлений.
	/// </summary>
	public LoaderOfUpdates(string? baseAddress, string? tmpFolder = null)
	{
		_baseAddress = baseAddress;
		_tmpFolder = tmpFolder;
		_parameters = [];
		// Run posts progress and completion through this context, so the loader must be created on
		// a thread where SynchronizationContext.Current is set.
		_context = SynchronizationContext.Current;
		Properties.Resources.Culture = Thread.CurrentThread.CurrentCulture;
	}

	/// <summary>
	/// Асинхронно загружает конфигурационный файл обновлений по указанному имени файла.
	/// </summary>
	public async Task LoadConfigFile(string fileConfig)
	{
		// WebException, IOException and ArgumentException are rewrapped as UpdaterException with
		// resource messages. This includes an unknown flag name rejected by Enum.Parse in
		// Parameter. Other exceptions from Analysis, such as UpdaterException, pass out unchanged.
		try
		{
			// Не нужно захватывать, так как обращаемся к другому потоку.
			Stream stream = await OpenFileAsync(_baseAddress, fileConfig).ConfigureAwait(false);
			using StreamReader reader = new(stream);
			// Splitting on each newline character with RemoveEmptyEntries keeps CRLF pairs and
			// blank lines from producing empty records.
			string[] lines = (await reader.ReadToEndAsync()
				.ConfigureAwait(false)).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			List<Parameter> parameters = [];
			AnalyserConfigLines.Analysis(lines, parameters);
			// The list is assigned only after parsing succeeds, so a failed load leaves the
			// previous list in place.
			_parameters = parameters;
		}
		catch (WebException ex)
		{
			throw new UpdaterException(Properties.Resources.String1, ex);
		}
		catch (IOException ex)
		{
			throw new UpdaterException(Properties.Resources.String2, ex);
		}
		catch (ArgumentException ex)
		{
			throw new UpdaterException(Properties.Resources.String1, ex);
		}
	}

	/// <summary>
	/// Асинхронно анализирует конфигурационный файл обновлений, представленный потоком.
	/// </summary>
	public async Task AnalyzeConfigFile(Stream stream)
	{
		if (stream == null)
		{
			throw new ArgumentNullException(nameof(stream));
		}

		List<Parameter> parameters = [];
		string buffer;
		// Parsing works as in LoadConfigFile but without exception wrapping, and disposing the
		// reader also disposes the caller's stream.
		using (StreamReader reader = new(stream))
		{
			buffer = await reader.ReadToEndAsync();
		}

		string[] lines = buffer.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		AnalyserConfigLines.Analysis(lines, parameters);
		_parameters = parameters;
	}

	/// <summary>
	/// Обновляет конфигурационный файл обновлений на основе указанных параметров.
	/// </summary>
	public string UpdateConfig(string sourcePath)
	{
		StringBuilder sb = new();
		foreach (Parameter item in _parameters)
		{
			// When FileComparison is set, the version is read from that companion assembly rather
			// than from the file itself.
			bool isSpecifiedJustFileInversion = !string.IsNullOrEmpty(item.FileComparison);
			string path = Path.GetFullPath(Path.Combine(sourcePath, string.IsNullOrEmpty(item.SourceFileName) ? item.Name! : item.SourceFileName));
			// Without FileComparison, a version is read only when one was configured and the file
			// exists. Otherwise it is empty and no Version entry is written. An assembly without a
			// version yields null, which aborts the whole export.
			string? version = isSpecifiedJustFileInversion || (!string.IsNullOrEmpty(item.Version) && File.Exists(path))
				? AssemblyName.GetAssemblyName(isSpecifiedJustFileInversion ? Path.GetFullPath(Path.Combine(sourcePath, item.FileComparison!)) : path).Version?.ToString()
				: string.Empty;
			if (version is null)
			{
				throw new InvalidOperationException();
			}

			// A missing file is written with hash "0", so the File entry keeps its name, hash and
			// flags layout.
			sb.Append("File: " + item.Name
				+ " " + (File.Exists(path) ? Hash.ComputeMD5Checksum(path) : "0"));
			if (item.Flags != 0)
			{
				// Combined flags print as "PostExecutable, Delete". Removing the space gives
				// "PostExecutable,Delete", one token that Parameter's space split keeps whole and
				// Enum.Parse reads back.
				sb.Append(" " + item.Flags.ToString().Replace(" ", string.Empty));
			}

			if (!string.IsNullOrEmpty(item.CommandArguments))
			{
				sb.Append("; CommandArguments: " + item.CommandArguments);
			}

			if (!string.IsNullOrEmpty(item.FileComparison))
			{
				sb.Append("; FileComparison: " + item.FileComparison);
			}

			if (!string.IsNullOrEmpty(version))
			{
				if (isSpecifiedJustFileInversion || !string.IsNullOrEmpty(item.Version))
				{
					sb.Append("; Version: " + version);
				}
			}

			if (!string.IsNullOrEmpty(item.SourceFileName))
			{
				sb.Append("; SourceFileName: " + item.SourceFileName);
			}

			sb.AppendLine();
		}

		return sb.ToString();
	}

	/// <summary>
	/// Статически открывает файл по указанному адресу с использованием базового адреса.
	/// </summary>
	public static async Task<Stream> OpenFileAsync(string? baseAddress, string address)
	{
		// Используем static HttpClient
		return await _httpClient.GetStreamAsync(Path.Combine(baseAddress!, address)).ConfigureAwait(false);
	}

	public async Task<Stream> OpenFileAsync(string address)
	{
		return await _httpClient.GetStreamAsync(Path.Combine(_baseAddress!, address)).ConfigureAwait(false);
	}

	/// <summary>
	/// Проверяет наличие обновлений в каталоге исходного кода на основе заданных параметров.
	/// </summary>
	public bool ExistUpdates(string sourcePath)
	{
		if (_parameters.Count == 0)
		{
			return false;
		}

		// Returns true as soon as one parameter needs updating; the rest are not checked.
		return _parameters.Exists(item => IsNeedUpdate(item, sourcePath));
	}

	/// <summary>
	/// Определяет, требуется ли обновление для указанного параметра на основе текущего состояния файла.
	/// </summary>
	private static bool IsNeedUpdate(Parameter p, string sourcePath)
	{
		if (p.CheckDisabled)
		{
			return false;
		}

		// Without FileComparison the local file is Name; with FileComparison this path only serves
		// the Delete check.
		string path = Path.Combine(sourcePath, string.IsNullOrEmpty(p.FileComparison) ? p.Name! : p.FileComparison!);
		// A Delete entry whose file is already gone needs nothing.
		if ((p.Flags & Flags.Delete) != 0 && !File.Exists(path))
		{
			return false;
		}

		try
		{
			if (string.IsNullOrEmpty(p.FileComparison))
			{
				// Any difference from the configured hash, compared case-insensitively, means an
				// update.
				return !string.Equals(p.Hash, Hash.ComputeMD5Checksum(path), StringComparison.OrdinalIgnoreCase);
			}

			VersionChecker checker = new(Assembly.GetExecutingAssembly().GetName().Version!);
			if (!Version.TryParse(p.Version, out Version? currentVersion))
			{
				return false;
			}

			return checker.IsNewVersionHigher(currentVersion);
		}
		catch (IOException)
		{
			// ComputeMD5Checksum lets FileNotFoundException and DirectoryNotFoundException
			// through, so a missing local file counts as needing download. Other failures arrive
			// wrapped as UpdaterException, and that file is skipped.
			return true;
		}
		catch (UpdaterException)
		{
			return false;
		}
	}

	/// <summary>
	/// Запускает процесс обновления путем проверки и загрузки необходимых обновлений в заданную директорию.
	/// </summary>
	public Task Run(string sourcePath, IHost host)
	{
		// Config order is kept, and selection stops after the first chosen parameter with
		// BreakIfUpdated, which is itself included. If a, b (BreakIfUpdated) and c are all out of
		// date, only a and b are loaded.
		List<Parameter> parametersToUpdate = [];
		foreach (Parameter parameter in _parameters)
		{
			if (!IsNeedUpdate(parameter, sourcePath))
			{
				continue;
			}

			parametersToUpdate.Add(parameter);
			Trace.WriteLine("Обновить " + parameter);
			if ((parameter.Flags & Flags.BreakIfUpdated) != 0)
			{
				break;
			}
		}

		return Run(parametersToUpdate, sourcePath, host);
	}

	/// <param name="firstRun">Файлы первой загрузки, если это повторная загрузка файлов, не прошедших проверку MD5: после неё их больше не загружают, а по её завершении сообщают обо всех файлах первой.</param>
	private async Task Run(IEnumerable<Parameter> parameters, string sourcePath, IHost host, List<Parameter>? firstRun = null)
	{
		if (host == null)
		{
			throw new ArgumentNullException(nameof(host));
		}

		List<Parameter> listUpdated = new(parameters);
		// An empty list raises completion at once; the loop then posts nothing, so no second event
		// follows.
		if (listUpdated.Count == 0)
		{
			FireAllTasksCompleted(listUpdated);
		}

		int count = 0;
		List<Parameter> errorParameters = [];
		foreach (Parameter p in listUpdated)
		{
			try
			{
				// Ошибка прежней загрузки не относится к этой.
				p.Error = null;
				// CombineWithinFolder rejects names that resolve outside the temp folder.
				p.FileLoaded = CombineWithinFolder(_tmpFolder!, p.Name!);
				string? folder = Path.GetDirectoryName(p.FileLoaded);
				if (folder is not null && !Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}

				await DownloadParameterAsync(p).ConfigureAwait(false);
				// Delete entries download nothing and skip the hash check. A mismatch is recorded
				// and left for the retry pass, while finally still marks the item as done.
				if ((p.Flags & Flags.Delete) == Flags.None &&
					!string.Equals(Hash.ComputeMD5Checksum(p.FileLoaded), p.Hash, StringComparison.OrdinalIgnoreCase))
				{
					p.Error = string.Format(Properties.Resources.String6, p.Name);
					errorParameters.Add(p);
					continue;
				}

				string combined = CombineWithinFolder(sourcePath, p.Name!);
				string? destFolder = Path.GetDirectoryName(combined);
				if (!Directory.Exists(destFolder))
				{
					_ = Directory.CreateDirectory(destFolder!);
				}

				// The existing target is removed first because File.Move fails when the
				// destination exists. For Delete entries this removal is the whole update.
				if (File.Exists(combined))
				{
					File.Delete(combined);
				}

				if ((p.Flags & Flags.Delete) == Flags.None)
				{
					File.Move(p.FileLoaded!, combined);
				}

				// Only moved or deleted files are counted, so the progress text can stay below the
				// total when some fail.
				_ = Interlocked.Increment(ref count);
				Trace.WriteLine("Файл " + p.Name + " загружен.");
				_context!.Post(delegate
				{
					host.SetText(string.Format(Properties.Resources.String5, count, listUpdated.Count));
				}, null);
			}
			catch (Exception ex)
			{
				p.Error = ex.Message;
			}
			finally
			{
				// Every item posts its completion whether it succeeded or not. Whichever delegate
				// finds all of listUpdated marked IsUpdated decides what follows.
				_context!.Post(async delegate
				{
					p.IsUpdated = true;
					if (!listUpdated.Exists(item => !item.IsUpdated))
					{
						// Only the first pass retries: hash-failed items are reset and run again
						// with this pass's list as firstRun. The retry pass then reports that full
						// first list rather than just the retried items.
						if (errorParameters.Count > 0 && firstRun is null)
						{
							foreach (Parameter errorParameter in errorParameters)
							{
								errorParameter.IsUpdated = false;
							}

							await Run(errorParameters, sourcePath, host, listUpdated).ConfigureAwait(false);
						}
						else
						{
							FireAllTasksCompleted(firstRun ?? listUpdated);
						}
					}
				}, null);
			}
		}
	}

	private async Task DownloadParameterAsync(Parameter param)
	{
		if (param is null) throw new ArgumentNullException(nameof(param));
		// Delete entries have nothing to fetch.
		if ((param.Flags & Flags.Delete) != Flags.None)
		{
			return;
		}

		try
		{
			// Используем асинхронные потоки
			using var local = new FileStream(param.FileLoaded!, FileMode.Create, FileAccess.Write, FileShare.Write, 4096, FileOptions.Asynchronous);
			using var stream = await OpenFileAsync(_baseAddress, param.Name!).ConfigureAwait(false);
			await stream.CopyToAsync(local).ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			// The message joins the resource text and file name with the innermost exception's
			// message, separated by a blank line.
			throw new UpdaterException(string.Format(Properties.Resources.String3, param.Name) + Environment.NewLine + Environment.NewLine + ex.GetBaseException().Message, ex);
		}
	}

	private static string CombineWithinFolder(string baseFolder, string relativePath)
	{
		string combined = Path.Combine(baseFolder, relativePath);
		// An empty base folder means the current directory. The trailing separator stops a sibling
		// folder such as "app2" from passing as inside "app".
		string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			root += Path.DirectorySeparatorChar;
		}

		string full = Path.GetFullPath(combined);
		if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
		{
			throw new UpdaterException("Путь выходит за пределы папки: " + relativePath);
		}

		// The combined path is returned, not the normalized full one.
		return combined;
	}

	private void FireAllTasksCompleted(IList<Parameter> list)
	{
		// Handlers run synchronously on whichever thread calls this method.
		allTasksCompleted?.Invoke(this, new ListEventArgs<Parameter>(list));
	}

	/// <summary>
	/// Итерирует по всем параметрам, которые требуют постобработки (выполнения после обновления), и возвращает их для последующего выполнения.
	/// </summary>
	public IEnumerable<Parameter> GetExecutableParameters()
	{
		// The list held in _parameters when enumeration starts is the one walked, not the one
		// present when this method was called.
		foreach (var item in _parameters)
		{
			if ((item.Flags & Flags.PostExecutable) != Flags.None)
			{
				yield return item;
			}
		}
	}
}
