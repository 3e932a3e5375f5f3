/*
 * Holds three ICompilerFactory implementations, each pairing a compiler type with the build
 * environment that goes with it. The default and series-200 factories share a GeneratorBaseFactory
 * and build through DefaultBuildEnvironment over the form's presenter. The series-200 compiler
 * also receives AnalyzerManagerScreens when a visualization module exists, plus
 * AnalyzerMasterModbus and DeviceModulesAnalyzer. The version-2 containers factory maps bus
 * positions to device descriptions from the presenter's module options and creates fresh services
 * over its repositories on every call. It builds through an external compiler environment.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.Series200;
using ProgramRelayFBD.DomainLayer.Services;

namespace ProgramRelayFBD.Factories
{
	internal sealed class CompilerDefaultFactory : ICompilerFactory
	{
		private readonly IFormView _formMain;
		private readonly GeneratorBaseFactory _generatorFactory;

		public CompilerDefaultFactory(IFormView formMain, GeneratorBaseFactory generatorFactory)
		{
			_formMain = formMain;
			_generatorFactory = generatorFactory;
		}

		public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
		{
			// The flag is set in the initializer after construction and stays true unless the
			// caller passes false.
			return new Compiler(view, deviceDescription, _generatorFactory, _formMain) { IsUpdatesIndicators = isUpdatesIndicators };
		}

		public IBuildEnvironment CreateBuildEnvironment()
		{
			return new DefaultBuildEnvironment(_formMain.Presenter);
		}
	}

	internal sealed class Series200CompilerFactory : ICompilerFactory
	{
		private readonly IFormView _formMain;
		private readonly GeneratorBaseFactory _generatorFactory;

		public Series200CompilerFactory(IFormView formMain, GeneratorBaseFactory generatorFactory)
		{
			_formMain = formMain;
			_generatorFactory = generatorFactory;
		}

		public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
		{
			return new CompilerSeries200(view, deviceDescription, _generatorFactory, GetAnalyzers(_formMain.Presenter), _formMain) { IsUpdatesIndicators = isUpdatesIndicators };
		}

		/// <summary>
		/// This is an iterator, so the body runs when the compiler enumerates the result, not
		/// inside CreateCompiler. Each enumeration reads VisualizationModule again and creates new
		/// analyzer instances.
		/// </summary>
		private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
		{
			var moduleVisualization = mainPresenter.VisualizationModule;
			if (moduleVisualization != null)
				yield return new AnalyzerManagerScreens(moduleVisualization);

			yield return new AnalyzerMasterModbus();

			yield return new DeviceModulesAnalyzer();
		}

		public IBuildEnvironment CreateBuildEnvironment()
		{
			return new DefaultBuildEnvironment(_formMain.Presenter);
		}
	}

	internal sealed class ContainersCompilerVer2Factory : ICompilerFactory
	{
		private readonly IFormView _formMain;
		private readonly BuildCurrentProgramFileService _buildingProgramService;
		private readonly ContainersGeneratorVer2Factory _generatorFactory;
		private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
		private readonly IContainerRepository _containerRepository;
		private readonly IDescriptionItemRepository _descriptionItemRepository;

		public ContainersCompilerVer2Factory(IFormView formMain,
			BuildCurrentProgramFileService buildingProgramService, 
			ContainersGeneratorVer2Factory generatorFactory,
			ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
			IContainerRepository containerRepository, 
			IDescriptionItemRepository descriptionItemRepository)
		{
			_formMain = formMain;
			_buildingProgramService = buildingProgramService;
			_generatorFactory = generatorFactory;
			_linkerDescriptionItemRepository = linkerDescriptionItemRepository;
			_containerRepository = containerRepository;
			_descriptionItemRepository = descriptionItemRepository;
		}

		public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
		{
			// Extension modules are keyed by SlotNumber + 1, so slot 0 becomes position 1.
			// ToDictionary throws ArgumentException if two modules share a slot.
			var deviceDescriptions = _formMain.Presenter.DeviceModulesOptions
				.OfType<DeviceExtensionModel>().ToList().ToDictionary(item => (DevicePositionOnBus)(item.SlotNumber + 1), item => item.DeviceExtensionDescription);

			// Add throws ArgumentException if an extension's computed position already equals
			// MainDevice.
			deviceDescriptions.Add(DevicePositionOnBus.MainDevice, deviceDescription);

			// These services are created anew for each compiler, over the repositories the factory
			// holds.
			var generateContainerInstancesService = new GenerateContainerInstancesService(_formMain.Presenter, _descriptionItemRepository, _containerRepository);

			var buildCompilerFilesService = new BuildCompilerFilesService(_linkerDescriptionItemRepository, _containerRepository, generateContainerInstancesService);

			// SetAnalyzers runs after the initializer has set IsUpdatesIndicators, and its return
			// value is what the caller receives.
			return new ContainersVer2Compiler(view, deviceDescription, 
				_generatorFactory,
				 _formMain, new FindContainerParameterLocationService(deviceDescriptions), new GenerateVariableIndexRangeService(deviceDescriptions),
				buildCompilerFilesService) { IsUpdatesIndicators = isUpdatesIndicators }.SetAnalyzers(GetAnalyzers(_formMain.Presenter));
		}

		/// <summary>
		/// Unlike the series-200 list, this yields only AnalyzerManagerScreens and only when the
		/// presenter has a visualization module; otherwise the sequence is empty.
		/// </summary>
		private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
		{
			var moduleVisualization = mainPresenter.VisualizationModule;
			if (moduleVisualization != null)
				yield return new AnalyzerManagerScreens(moduleVisualization);
		}

		public IBuildEnvironment CreateBuildEnvironment()
		{
			// A new password-check service is requested from the form each time a build
			// environment is created.
			return new ExternalCompilerEnvironment(_buildingProgramService, _formMain.CreateCheckDevicePasswordService(), _formMain);
		}
	}
}
