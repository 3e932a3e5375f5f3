/*
 * Builds the version-2 container code generator for a device description and hands out
 * visualization builder facades. Each Create call makes a fresh components factory and dynamic
 * memory manager from the same description. It passes them, the shared generator facade and the
 * presenter's extension modules to ContainersGeneratorVer2.
 */
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	internal sealed class ContainersGeneratorVer2Factory : GeneratorBaseFactory, IComponentsBuilderProvider
	{
		private readonly IGeneratorFacade _generatorFacade;
		private readonly FormPresenter _presenter;

		public ContainersGeneratorVer2Factory(IGeneratorFacade generatorFacade, FormPresenter presenter)
		{
			// Only the generator facade is null-checked; the presenter is stored as given and
			// first used in Create.
			_generatorFacade = generatorFacade ?? throw new ArgumentNullException(nameof(generatorFacade));
			_presenter = presenter;
		}

		protected override Generator Create(DeviceDescription deviceDescription)
		{
			// This is a deferred LINQ query, so the presenter's module options are read when the
			// generator enumerates it, not here. Only DeviceExtensionModel entries are kept, each
			// paired with its extension description.
			IEnumerable<(DeviceDescription Description, IDeviceModuleInfo extension)> moduleInfos = _presenter.DeviceModulesOptions
				.OfType<DeviceExtensionModel>().Select(item => (item.DeviceExtensionDescription, (IDeviceModuleInfo)item));
			// The components factory and the memory manager are new per call, so generators never
			// share allocation state.
			var factory = new ContainerSystemGeneratorComponentsFactory(deviceDescription, new VariableFactory());
			DynamicMemoryManager memoryManager = new DynamicMemoryManager(deviceDescription);

			return new ContainersGeneratorVer2(factory, memoryManager, _generatorFacade, moduleInfos);
		}

		/// <summary>
		/// Each call returns a new facade bound to the given program and device; nothing from the
		/// generator is reused.
		/// </summary>
		public IContainersVer2BuilderFacade CreateBuilderFacade(ProgramCode program, Device device)
		{
			return new VisualizationBuilderFacade(program, device);
		}
	}
}
