/*
 * Runs the install once the window is shown: it polls on a worker thread until the program's
 * process is gone, then has a LoaderOfUpdates read the update's config file from the server
 * address and run against the program folder. The loader's AllTasksCompleted handler gathers
 * per-file errors and starts the marked files only when there are none. Both that handler and any
 * exception in OnShown end in End, whose Close ends Application.Run in Main.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.Updater;

namespace Updater;

/// <summary>
/// Окно установки: дожидается завершения программы, загружает в её папку файлы, которые
/// перечисляет конфигурационный файл обновления и которые в ней устарели, и запускает файлы,
/// помеченные для запуска после обновления. Ошибки показывает пользователю; тогда ничего не запускает.
/// </summary>
internal sealed class UpdateForm : Form, IHost
{
	private readonly int _programProcessId;
	private readonly string _address;
	private readonly string _programFolder;
	/// <summary>
	/// A fresh GUID in "N" form (32 hex digits, no hyphens) gives each run its own temporary
	/// folder, which End deletes with its contents.
	/// </summary>
	private readonly string _downloadFolder = Path.Combine(Path.GetTempPath(), "Updater_" + Guid.NewGuid().ToString("N"));
	private readonly Label _text = new() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
	private LoaderOfUpdates? _loader;

	public UpdateForm(int programProcessId, string address, string programFolder)
	{
		_programProcessId = programProcessId;
		_address = address;
		_programFolder = programFolder;
		Text = "Обновление программы";
		ClientSize = new Size(400, 80);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		StartPosition = FormStartPosition.CenterScreen;
		Controls.Add(_text);
	}

	/// <summary>
	/// Все файлы обновления на месте.
	/// </summary>
	public bool Succeeded { get; private set; }

	public void SetText(string text)
	{
		_text.Text = text;
	}

	protected override async void OnShown(EventArgs e)
	{
		base.OnShown(e);
		try
		{
			SetText("Ожидание завершения программы...");
			// Polling runs on a pool thread so the UI thread stays free to paint the label while
			// the program shuts down.
			await Task.Run(WaitForProgramExit);
			SetText("Загрузка обновления...");
			_loader = new LoaderOfUpdates(_address, _downloadFolder);
			// Subscribed before Run so the handler is in place whenever the loader reports
			// completion.
			_loader.AllTasksCompleted += OnAllTasksCompleted;
			await _loader.LoadConfigFile(Constants.ConfigFileName);
			await _loader.Run(_programFolder, this);
		}
		catch (Exception ex)
		{
			End(new[] { ex.Message });
		}
	}

	private void WaitForProgramExit()
	{
		try
		{
			using Process program = Process.GetProcessById(_programProcessId);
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
	}

	private void OnAllTasksCompleted(object? sender, ListEventArgs<Parameter> e)
	{
		List<string> errors = e.List.Where(item => item.Error != null).Select(item => item.Error!).ToList();
		if (errors.Count == 0)
		{
			// Executables start only after every file loaded without error, and a file that fails
			// to start becomes an error too, so Succeeded needs both.
			foreach (Parameter item in _loader!.GetExecutableParameters())
			{
				try
				{
					// Started directly from the program folder with no shell, and the returned
					// Process is disposed at once without waiting for it to exit.
					Process.Start(new ProcessStartInfo(Path.Combine(_programFolder, item.Name!), item.CommandArguments ?? string.Empty)
					{
						UseShellExecute = false,
						WorkingDirectory = _programFolder
					})?.Dispose();
				}
				catch (Exception ex)
				{
					errors.Add(item.Name + ": " + ex.Message);
				}
			}
		}

		End(errors);
	}

	private void End(IList<string> errors)
	{
		if (Directory.Exists(_downloadFolder))
		{
			Directory.Delete(_downloadFolder, true);
		}

		// False here makes Main return exit code 1.
		Succeeded = errors.Count == 0;
		if (!Succeeded)
		{
			MessageBox.Show(this, string.Join(Environment.NewLine, errors), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		Close();
	}
}
