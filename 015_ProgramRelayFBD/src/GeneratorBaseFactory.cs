/*
 * Builds program generators for a device description, with each concrete factory constructing one
 * kind of generator. The base CreateGenerator calls Initialize on whatever Create returns, so
 * callers get a ready generator. The default factory pairs the sorted device module models with
 * module descriptions matched by hardware id. The macro factory takes its storage resolver from
 * the caller. The Series 200 factory also reads a handler version from the version scheme for the
 * device's loader version.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;
using Jalmenex.ProgrammableRelay.WithoutContainers;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Proxies;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD
{
    public abstract class GeneratorBaseFactory
    {
        /// <summary>
        /// Subclasses only construct the generator; CreateGenerator runs Initialize once on the
        /// result.
        /// </summary>
        protected abstract Generator Create(DeviceDescription deviceDescription);

        public Generator CreateGenerator(DeviceDescription deviceDescription)
        {
            var generator = Create(deviceDescription);
            generator.Initialize();
            return generator;
        }
    }

    internal sealed class GeneratorDefaultFactory : GeneratorBaseFactory
    {
        private readonly IGeneratorFacade _generatorFacade;
        private readonly MainPresenterFacade _mainPresenterFacade;

        /// <summary>
        /// The presenter facade is optional, and without it the default generator gets an empty
        /// module sequence.
        /// </summary>
        public GeneratorDefaultFactory(IGeneratorFacade generatorFacade, MainPresenterFacade mainPresenterFacade = null)
        {
            _generatorFacade = generatorFacade;
            _mainPresenterFacade = mainPresenterFacade;
        }

        /// <summary>
        /// The extension modules of the project, each with its description, give the generator
        /// their inputs and outputs; a module without a description has none.
        /// </summary>
        protected override Generator Create(DeviceDescription deviceDescription)
        {
            // Each model is matched case-insensitively by hardware id to the first description
            // whose Dev is equal, and is paired with its slot number. The Where then drops
            // unmatched models. The query is deferred, so it runs when the generator enumerates
            // it.
            var modules = (_mainPresenterFacade?.GetSortedDeviceModuleModels() ?? Enumerable.Empty<Jalmenex.ExternalInterfaces.Interfaces.IDeviceModuleModelInfo>())
                .Select(model => (ModuleDescriptionAgent.Instance.GetModuleDescriptions().FirstOrDefault(item => string.Equals(item.Dev, model.HardwareDev, StringComparison.OrdinalIgnoreCase)), model.SlotNumber))
                .Where(item => item.Item1 != null);
            return new GeneratorDefault(new DefaultGeneratorParametersFactory(deviceDescription), _generatorFacade, new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true, modules);
        }
    }

    internal sealed class GeneratorForMacroFactory : GeneratorBaseFactory
    {
        private readonly IGeneratorFacade _generatorFacade;
        private readonly IDetermineStorageByReferences _determineStorageByReferences;

        public GeneratorForMacroFactory(IGeneratorFacade generatorFacade, IDetermineStorageByReferences determineStorageByReferences)
        {
            _generatorFacade = generatorFacade;
            _determineStorageByReferences = determineStorageByReferences;
        }

        protected override Generator Create(DeviceDescription deviceDescription)
        {
            // Unlike the default generator, the macro generator receives a RAM manager built for
            // the device and the storage resolver passed into this factory.
            return new Jalmenex.ProgrammableRelay.Generators.GeneratorMacro(new DefaultGeneratorParametersFactory(deviceDescription), _generatorFacade, new ManagerRam(deviceDescription), _determineStorageByReferences);
        }
    }

    internal sealed class GeneratorSeries200Factory : GeneratorBaseFactory
    {
        private readonly MainPresenterFacade _mainPresenterFacade;
        private readonly IReadOnlyCollection<VersionSchema> _mapVersions;

        public GeneratorSeries200Factory(MainPresenterFacade mainPresenterFacade, IReadOnlyCollection<VersionSchema> mapVersions)
        {
            // The facade is required because Create reads the sorted module models from it.
            _mainPresenterFacade = mainPresenterFacade ?? throw new ArgumentNullException(nameof(mainPresenterFacade));
            _mapVersions = mapVersions;
        }

        protected override Generator Create(DeviceDescription deviceDescription)
        {
            var deviceModuleModelInfos = _mainPresenterFacade.GetSortedDeviceModuleModels().ToList();
            // The cast assumes the device family is a Series200System; any other family throws
            // InvalidCastException.
            var deviceModules = ((Series200System)deviceDescription.DeviceFamily).DeviceModules;
            // Descriptions are narrowed to those whose Dev matches, ignoring case, the hardware id
            // of one of the family's modules.
            var moduleDescriptions = ModuleDescriptionAgent.Instance.GetModuleDescriptions().Where(description => deviceModules.Any(item => string.Equals(item.HardwareDev, description.Dev, StringComparison.OrdinalIgnoreCase))).ToList();
            var prHandler = _mapVersions.GetVersionScheme(deviceDescription.LoaderDeviceVersion).PrHandler;

            // There is one entry per module model, in the facade's sorted order. Unlike in the
            // default factory, a model without a matching description keeps its place as null, so
            // the list stays aligned with the models.
            var generator = new GeneratorSeries200(new ContainerSystemGeneratorComponentsFactory(deviceDescription, null), _mainPresenterFacade, deviceModuleModelInfos.Select(model => moduleDescriptions.FirstOrDefault(item => string.Equals(item.Dev, model.HardwareDev, StringComparison.OrdinalIgnoreCase))).ToList(), new ManagerRam(deviceDescription));

            // A blank handler value leaves PrHandlerVersion unset.
            if (!string.IsNullOrWhiteSpace(prHandler))
            {
                // The value is read as hex text, so "1A" gives 26. Text that is not hex makes
                // int.Parse throw FormatException.
                generator.PrHandlerVersion = int.Parse(prHandler, NumberStyles.AllowHexSpecifier);
            }

            return generator;
        }
    }
}
