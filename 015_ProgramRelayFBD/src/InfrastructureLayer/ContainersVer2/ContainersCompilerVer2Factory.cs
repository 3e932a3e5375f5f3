using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
	/// <summary>
	/// Представляет фабрику, которая предоставляет объекты компилятора с доступом к общим кодерам.
	/// </summary>
	internal sealed class ContainersCompilerVer2Factory: ICompilerFactory
    {
		private readonly IFormView _formMain;
	    private readonly CurrentProgramFileStorage _buildingProgramService;
	    private readonly ApplicationLayer.ContainersVer2.ContainersGeneratorVer2Factory _generatorFactory;
	    private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
	    private readonly IDescriptionItemRepository _descriptionItemRepository;

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <param name="formMain">Родительское окно.</param>
        /// <param name="buildingProgramService">Предоставляет файловую систему кодеров текущего устройства.</param>
        /// <param name="generatorFactory">Представляет фабрику создания конкретного описателя файлового кодера.</param>
        /// <param name="linkerDescriptionItemRepository">Хранит разработанный компоновщик.</param>
        /// <param name="descriptionItemRepository">Агрегирует стандартные описания функциональных блоков.</param>
        public ContainersCompilerVer2Factory(IFormView formMain, CurrentProgramFileStorage buildingProgramService, ApplicationLayer.ContainersVer2.ContainersGeneratorVer2Factory generatorFactory, ILinkerDescriptionItemRepository linkerDescriptionItemRepository, IDescriptionItemRepository descriptionItemRepository)
	    {
	        this._formMain = formMain;
	        this._buildingProgramService = buildingProgramService;
	        this._generatorFactory = generatorFactory;
	        this._linkerDescriptionItemRepository = linkerDescriptionItemRepository;
	        this._descriptionItemRepository = descriptionItemRepository;
        }

		/// <summary>
		/// Создает новый объект <see cref="BaseCompiler"/>.
		/// </summary>
		/// <param name="view">Текущая поверхность рисования.</param>
		/// <param name="deviceDescription">Описание программируемого реле.</param>
		/// <param name="isUpdatesIndicators">Значение показывает, что компилятор будет визуализировать состояние схемы.</param>
		/// <returns>Возвращает новый объект компилятора, который может анализировать для определенной модели устройства, в том числе ее модули типа дата-время и модули расширения.</returns>
		public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
		{
			// Extension modules are keyed by bus position, which is the slot number plus one, so
			// slot 0 becomes position 1. ToDictionary throws ArgumentException if two modules
			// report the same slot.
			var deviceExtensionDescriptions = this._formMain.Presenter.DeviceModulesOptions.OfType<DeviceExtensionModel>()
				.ToList()
				.ToDictionary(
					item => (DevicePositionOnBus)((int)item.SlotNumber + 1),
					item => item.DeviceExtensionDescription);

			// The main device is added under MainDevice. Add throws ArgumentException if a
			// module's slot already mapped to that position.
			deviceExtensionDescriptions.Add(DevicePositionOnBus.MainDevice, deviceDescription);

            // This is a direct cast, so a device family that is not ContainersVer2System throws
            // InvalidCastException here.
            var programmableRelaySystem = (ContainersVer2System)deviceDescription.DeviceFamily;

            var targetDeviceFamilyDescriptor = new FindProjectDeviceFamiliesService(this._formMain.Presenter, programmableRelaySystem);

            var containerRepository = new ContainerRepository(programmableRelaySystem, targetDeviceFamilyDescriptor.FindAll(), this._descriptionItemRepository);

            // The parameter-location service and the index-range service share one
            // position-to-description map, so both work from the same module layout.
            return new ContainersVer2Compiler(view, deviceDescription, this._generatorFactory, this._formMain, new FindContainerParameterLocationService(deviceExtensionDescriptions), new GenerateVariableIndexRangeService(deviceExtensionDescriptions), containerRepository, this._linkerDescriptionItemRepository)
            {
                IsUpdatesIndicators = isUpdatesIndicators 
            }.SetAnalyzers(GetAnalyzers(this._formMain.Presenter));
		}

        /// <summary>
        /// The screens analyzer is added only when a visualization module exists; otherwise the
        /// sequence is empty. VisualizationModule is read when the sequence is enumerated, not when
        /// this method is called.
        /// </summary>
        private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
        {
            var screens = mainPresenter.VisualizationModule;
            if (screens != null)
            {
                yield return new AnalyzerManagerScreens(screens);
            }
        }

        /// <summary>
        /// Создает новый объект <see cref="IBuildEnvironment"/>.
        /// </summary>
        /// <param name="deviceDescription">Описание устройства.</param>
        /// <returns>Новый объект <see cref="ApplicationLayer.IBuildEnvironment"/>, с помощью которого будет возможно записать новую усановку устройства.</returns>
        public IBuildEnvironment CreateBuildEnvironment(Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription)
        {
            // This uses an as cast, so a family of another type reaches
            // GenerateContainerInstancesService as null.
            var buildCompilerFilesService = new ApplicationLayer.ContainersVer2.BuildCompilerFilesService(new ApplicationLayer.ContainersVer2.GenerateContainerInstancesService(this._formMain.Presenter, deviceDescription.DeviceFamily as ContainersVer2System, this._descriptionItemRepository));

            // The device, connected description and password check are taken from the main form
            // when the environment is created.
            var writeCurrentProgramService = new ApplicationLayer.ContainersVer2.WriteCurrentProgramService(this._formMain.Device, this._formMain.ConnectedDescription, this._formMain.CreateCheckDevicePasswordService(), new ModbusFileRepository());

            return new ExternalBuildingEnvironment(
                this._buildingProgramService,
                writeCurrentProgramService,
                buildCompilerFilesService,
                this._formMain);
        }
    }
}
