/*
 * Loads MEF add-ons and turns the command-processor add-ons into menu commands. LoadDeviceAddOns
 * copies the add-on directory into a folder unique to this process and registers each subdirectory
 * of the copy as a catalog. It then composes this instance to fill the ImportMany lists and
 * returns GetCommands. Dispose starts an external cleanup for that folder, so it only acts after a
 * load has set _runTimeDir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddOn.Messages.Commands;
using AddOn.Messages.CommandResults;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class AddOnsInstaller : IAddOnsInstaller, IDisposable
{
	/// <summary>
	/// Stays null until ComposeParts in LoadDeviceAddOns fills it.
	/// </summary>
	[ImportMany]
	private List<Lazy<IAddOnModule, IAddOnExportMetadata>> _addOnList;

	/// <summary>
	/// Each entry is one add-on queried for its menu item in GetCommands; the processor is created
	/// on first Value access.
	/// </summary>
	[ImportMany]
	private List<Lazy<ICommandProcessor>> _addOnByServiceBusList;

	private const string _runtimeCopySuffix = "_rtc_";

	private string _runTimeDir;

	private readonly CopyMissingPluginsService _versionResolver;

	public AddOnsInstaller(CopyMissingPluginsService versionResolver)
	{
		_versionResolver = versionResolver;
	}

	public async Task<IEnumerable<NCommand>> LoadDeviceAddOns(CompositionContainer compositionContainer, IWin32Window owner)
	{
		DirectoryInfo addonsDirectory = new DirectoryInfo(NativeMethods.AddOnDirectoryFullPath);
		try
		{
			// The one-time copy runs while the saved flag is false; the flag is saved only after
			// Copy completes, so a failed copy is tried again on the next load.
			if (!Properties.Settings.Default.PluginsCopied)
			{
				await _versionResolver.Copy().WithAggregatedExceptions();
				Properties.Settings.Default.PluginsCopied = true;
				Properties.Settings.Default.Save();
			}
			// For example, process id 4120 gives the add-on path followed by _rtc_4120, so
			// concurrent instances use separate copies.
			_runTimeDir = NativeMethods.AddOnDirectoryFullPath + _runtimeCopySuffix + Process.GetCurrentProcess().Id;
			addonsDirectory.DirectoryCopy(_runTimeDir, true);
			// Only subdirectories become catalogs. The container's catalog must be an
			// AggregateCatalog, and a null catalog skips the add.
			Directory.GetDirectories(_runTimeDir).ToList().ForEach(delegate(string d)
			{
				((AggregateCatalog)compositionContainer.Catalog)?.Catalogs.Add(new DirectoryCatalog(d));
			});
			// Must follow the catalog additions so the copied add-ons are found.
			AttributedModelServices.ComposeParts(compositionContainer, new object[1] { this });
		}
		catch (DirectoryNotFoundException)
		{
			// A missing add-on directory means no commands.
			return Enumerable.Empty<NCommand>();
		}
		catch (CompositionException ex)
		{
			Trace.WriteLine(ex.Message);
			throw;
		}
		catch (UnauthorizedAccessException)
		{
			// The message names the original add-on directory, not the runtime copy.
			throw new UnauthorizedAccessException(string.Format(Properties.Resources.PluginAccessError, addonsDirectory));
		}
		// GetCommands is an iterator, so add-ons are queried only when the caller enumerates the
		// result.
		return GetCommands(owner);
	}

	public void Dispose()
	{
		try
		{
			if (!string.IsNullOrWhiteSpace(_runTimeDir) && Directory.Exists(_runTimeDir))
			{
				// Deletion is left to AddonCleanUp.exe beside the executable, given this process
				// id and the quoted folder; a failure to start it is ignored.
				Process.Start(new ProcessStartInfo
				{
					CreateNoWindow = true,
					UseShellExecute = false,
					Arguments = $"{Process.GetCurrentProcess().Id} \"{_runTimeDir}\"",
					FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddonCleanUp.exe")
				});
			}
		}
		catch (Exception)
		{
		}
	}

	private static AddOnMenuItem From(GetMenuItemResult result, ICommandProcessor addOnCommandProcessor)
	{
		return new AddOnMenuItem(new ActionCommand(delegate
		{
			// The host assembly's version is sent with each execute request.
			CommandResult commandResult = addOnCommandProcessor.Handle(new ExecuteCommand(result.CommandUId, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version));
			ErrorResult errorResult = commandResult as ErrorResult;
			if (errorResult != null)
			{
				// Cancellation becomes a new OperationCanceledException with a localized message;
				// any other add-on error is wrapped in ContractException.
				if (!(errorResult.Exception is OperationCanceledException))
				{
					throw new ContractException(errorResult.Exception);
				}
				throw new OperationCanceledException(Properties.Resources.OperationCanceled);
			}
			SuccessfulWithMessageResult messageResult = commandResult as SuccessfulWithMessageResult;
			if (messageResult != null)
			{
				MessageBoxEx.Show(messageResult.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Information, null, null, null);
			}
			else if (!(commandResult is SuccessfulResult))
			{
				throw new NotSupportedException();
			}
		}), result.Title, result.Description);
	}

	private IEnumerable<NCommand> GetCommands(IWin32Window owner)
	{
		if (_addOnByServiceBusList.Count <= 0)
		{
			yield break;
		}
		foreach (Lazy<ICommandProcessor> lazyCommandProcessor in _addOnByServiceBusList)
		{
			// Each enumeration of the returned sequence sends GetMenuItemCommand to every add-on
			// again.
			GetMenuItemResult menuItem = lazyCommandProcessor.Value.Handle(new GetMenuItemCommand()).ThrowIfCommandExecutedWithException().As<GetMenuItemResult>();
			yield return ContextCommandFactory.GetCommandFromDescription(From(menuItem, lazyCommandProcessor.Value), owner);
		}
	}
}
