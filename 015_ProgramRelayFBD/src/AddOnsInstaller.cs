/*
 * Loads device add-ons through MEF and turns each one into a UI command. LoadDeviceAddOns runs the
 * version resolver, copies the add-on directory to a per-process runtime copy and builds one
 * directory catalog per subfolder of that copy. It then composes this object to fill _addOnList
 * and converts each module's command description into an NCommand, using a host resolved from a
 * Ninject kernel. Dispose hands deletion of the runtime copy to a separate cleanup process.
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
using ContentUpdater;
using Nevron.UI.WinForm.Controls;
using Ninject;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Загрузчик расширений устройств.
    /// </summary>
    public sealed class AddOnsInstaller : IDisposable
    {
        /// <summary>
        /// Найденные расширения устройств.
        /// </summary>
        [ImportMany]
        private List<Lazy<IAddOnModule, IAddOnExportMetadata>> _addOnList;

        /// <summary>
        /// Суффикс временной папки устройств.
        /// </summary>
        private const string _runtimeCopySuffix = "_rtc_";

        /// <summary>
        /// Путь к рабочей папке устройств.
        /// </summary>
        private string _runTimeDir;

        private readonly IContentClient _client;

        private readonly OlderVersionInstalledPluginResolver _versionResolver;

        public AddOnsInstaller(IContentClient client, OlderVersionInstalledPluginResolver versionResolver)
        {
            _client = client;
            _versionResolver = versionResolver;
        }

        /// <summary>
        ///  Загружает расширения устройств.
        /// </summary>
        /// <returns>Добавленные команды устройств.</returns>
        internal IEnumerable<NCommand> LoadDeviceAddOns(Ninject.Modules.INinjectModule ninjectModule, IWin32Window owner)
        {
            // The method is an iterator, so nothing here runs until the result is enumerated. The
            // catalog, container and kernel stay alive until enumeration ends or the enumerator is
            // disposed.
            using (var catalog = new AggregateCatalog())
            using(var container = new CompositionContainer(catalog))
            {
                var dir = new DirectoryInfo(NativeMethods.AddOnDirectoryFullPath);
                //Загрузка расширений устройств
                try
                {
                    // Blocks until the resolver finishes, so the add-on directory is updated
                    // before it is copied.
                    var uploadFromServerTask = TaskEx.Run(UpdateAddonsAsync);
                    uploadFromServerTask.Wait();

                    // Example: an add-on path ending in AddOns and process id 1234 give
                    // AddOns_rtc_1234, so concurrent instances get separate copies.
                    _runTimeDir = NativeMethods.AddOnDirectoryFullPath + _runtimeCopySuffix + Process.GetCurrentProcess().Id;
                    dir.DirectoryCopy(_runTimeDir, true);

                    // The catalogs read the copy, so assemblies loaded into the process come from
                    // it rather than from the add-on directory itself.
                    Directory.GetDirectories(_runTimeDir).ToList().ForEach(d => { catalog.Catalogs.Add(new DirectoryCatalog(d)); });   
                    container.ComposeParts(this);
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing add-on directory yields no commands instead of failing.
                    yield break;
                }
                catch (CompositionException e)
                {
                    Trace.WriteLine(e.Message);
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw new UnauthorizedAccessException(string.Format(Resources.PluginAccessError, dir));
                }

                if (this._addOnList.Count == 0)
                    yield break;

				using (var ninjectKernel = new StandardKernel(ninjectModule))
				{
					foreach (var addOn in _addOnList)
					{
						// Reading Value creates the module. The host type named in its export
						// metadata is resolved from the kernel and cast to IAddOnHost.
						var command = ContextCommandFactory.GetCommandFromDescription(addOn.Value.GetCommand(
							(IAddOnHost)ninjectKernel.Get(addOn.Metadata.HostType)), owner);

						yield return command;
					}
				}
            }
        }

        private async Task UpdateAddonsAsync()
        {
            await _versionResolver.Resolve().WithAggregatedExceptions();
        }

        public void Dispose()
        {
            try
            {
                //Если есть временная копия то запускаем процесс очистки
                if (!string.IsNullOrWhiteSpace(_runTimeDir) && Directory.Exists(_runTimeDir))
                {
                    // The cleanup process gets this process's id and the quoted copy path. Start
                    // failures are swallowed, so Dispose does not throw from here.
                    Process.Start(new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        Arguments = string.Format("{0} \"{1}\"", Process.GetCurrentProcess().Id, _runTimeDir),
                        FileName = "AddonCleanUp.exe"
                    });
                }
            }
            catch (Exception)
            {
                //Игнорируем проблемы с запуском очистки
            }
        }
    }
}
