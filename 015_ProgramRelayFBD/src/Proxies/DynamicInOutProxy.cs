/*
 * Loads input/output module plugins from the InputOutputModules directory through MEF and hands
 * them out by name and company. The first GetModule call composes a container that exports the
 * host and fills _modules, and later calls reuse that container. A module is initialized with the
 * host only when its lazy value is first created, so later requests get the same instance without
 * re-initializing. Dispose releases the container once.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.Proxies
{
    internal sealed class DynamicInOutProxy : IDynamicInOutProxy, IDisposable
    {
        private bool _disposed;
        internal const string ModulePath = @"InputOutputModules";
        /// <summary>
        /// Filled by ComposeParts(this) in Compose and null until the first successful composition.
        /// </summary>
        [ImportMany] 
        private IEnumerable<Lazy<IInputOutputModule, IExportMetadata>> _modules;
        private CompositionContainer _compositionContainer;

        public IInputOutputModule GetModule(IExportMetadata exportData, IModuleHost host)
        {
            return GetModule(exportData.ModuleName, exportData.Company, host);
        }

        public IInputOutputModule GetModule(string moduleName, string companyName, IModuleHost host)
        {
            Compose(host);
            
            // The first export whose name and company both match wins, with case ignored; for
            // example, "abc"/"XYZ" matches metadata "ABC"/"xyz".
            var lazy = _modules.FirstOrDefault(item =>
            {
                var metadata = item.Metadata;
                return string.Equals(metadata.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase) &&
                       string.Equals(metadata.Company, companyName, StringComparison.OrdinalIgnoreCase);
            });

            if (lazy == null)
            {
                throw new DllNotFoundException(string.Format(Properties.Resources.ModuleNotFound, moduleName));
            }

            // A module that already exists was initialized on its first request, possibly with
            // another host, so it is returned as is.
            if (lazy.IsValueCreated)
            {
                return lazy.Value;
            }

            var module = lazy.Value;
            module.Initialize(host);
            
            return module;
        }

        private void Compose(IModuleHost host)
        {
            if (_compositionContainer != null)
            {
                return;
            }

            var catalog = new AggregateCatalog();
            // The container is stored before composition; if composition throws, it is released
            // and cleared so that a later call composes again.
            _compositionContainer = new CompositionContainer(catalog);
            var composed = false;
            
            // Exporting the host lets plugin parts import it during composition.
            _compositionContainer.ComposeExportedValue(host);
            
            try
            {
                // плагины
                catalog.Catalogs.Add(new DirectoryCatalog(ModulePath));
                _compositionContainer.ComposeParts(this);
                composed = true;
            }
            catch (CompositionException ex)
            {
                // Only composition errors are traced, but every exception still reaches the
                // finally block, which clears the container.
                Trace.WriteLine(ex.Message);
                throw;
            }
            finally
            {
                if (!composed)
                {
                    _compositionContainer.Dispose();
                    _compositionContainer = null;
                }
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _compositionContainer?.Dispose();

            _disposed = true;
        }
    }
}
