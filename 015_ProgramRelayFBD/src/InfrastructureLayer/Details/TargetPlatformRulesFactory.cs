/*
 * Builds the rule chain that updates an open project when its target device changes, picking one
 * of three construction paths by the device-family specification that both source and target
 * satisfy. In the Ver1 and Ver2 paths each rule receives the previously built processor as its
 * last constructor argument, so construction runs from the innermost rule outward and ends in an
 * input-filter rule given to a chain executor. The default-family path instead gives an ordered
 * list of unlinked rules to a sequential executor. The Ver2 path also reads an optional
 * parameter-matching file, builds source and temporary-target repositories, and merges open
 * drawing documents with stored macros.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApplicationLayer;
using ApplicationLayer.ContainersVer2;
using ApplicationLayer.ContainersVer2.TargetPlatformTransition;
using ApplicationLayer.TargetPlatformTransition;
using DomainLayer;
using DomainLayer.ContainersVer2;
using DomainLayer.ContainersVer2.Services;
using DomainLayer.ContainersVer2.Specifications;
using DomainLayer.ContainersVer2.TargetPlatformTransition;
using DomainLayer.Factories;
using DomainLayer.Interfaces;
using DomainLayer.Services;
using DomainLayer.Specifications;
using DomainLayer.TargetPlatformTransition;
using DomainTemplates;
using Macroes;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using InfrastructureLayer.Details.Factories;
using ContainersVer2;
using InfrastructureLayer.Adapters;
using InfrastructureLayer.Adapters.ContainersVer2;
using InfrastructureLayer.ContainersVer2;
using InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Services;

using Macro = ProgramRelayFBD.Macroes.Macro;
using Microsoft.Extensions.Options;
using ParametersFromContainersMatchingDataSerializer = 
  InfrastructureLayer.Adapters.ContainersVer2.Serialization.ParametersFromContainersMatchingDataSerializer;

/// <summary>
/// Holds the injected repositories and services in read-only fields and builds a new set of rule
/// objects on every call. Only the deployment command factory and the four specification objects
/// are created once per factory instance and reused across calls.
/// </summary>
internal class TargetPlatformRulesFactory : ITargetPlatformRulesFactory
{
  /// <summary>
  /// Reads the optional parameter-matching file as a stream; used only in the Ver2 path.
  /// </summary>
  private readonly IReadFromFileService _readFromFileService;
  /// <summary>
  /// The same matching repository instance is handed to the recreate-references service, the
  /// container-changes update service and the temporary deploy processor, so the Ver2 rules of one
  /// chain share it.
  /// </summary>
  private readonly IParametersFromContainersMatchingRepository _parametersFromContainersMatchingRepository;
  /// <summary>
  /// Given the matching file's text before the Ver2 reference rules are built; not called when that
  /// file is absent.
  /// </summary>
  private readonly IParametersFromContainersMatchingSerializer _parametersFromContainersMatchingSerializer;
  /// <summary>
  /// Supplies device extension models, Modbus interfaces and devices, and the main device instance,
  /// and is passed into most of the rules built here.
  /// </summary>
  private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
  /// <summary>
  /// Supplies stored macros that are merged with the open drawing documents for the PID regulator
  /// rule.
  /// </summary>
  private readonly IDrawingDocumentRepository _drawingDocumentRepository;

  /// <summary>
  /// Created once per factory with the temporary bin path, the same path the target template and
  /// linker repositories are given; it supplies the deploy and clean-up commands for the temporary
  /// deploy processor.
  /// </summary>
  private readonly DeploymentTargetCommandFactory _deploymentTargetCommandFactory
      = new(JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath);

  /// <summary>
  /// The Ver1 and Ver2 specifications select the construction path and are also passed into the
  /// algorithm-properties and visualization rules.
  /// </summary>
  private readonly ISpecification<DeviceDescription> _deviceContainerVer1Specification
      = new DeviceContainerVer1Specification();

  private readonly ISpecification<DeviceDescription> _deviceContainerVer2Specification
      = new DeviceContainersVer2Specification();

  private readonly ISpecification<DeviceDescription> _defaultDeviceFamilySpecification
      = new DefaultDeviceFamilySpecification();

  /// <summary>
  /// Tests whether a Ver1 description carries device modules; used to decide whether the interface
  /// module rule is linked to the device module rule.
  /// </summary>
  private readonly ISpecification<DeviceDescription> _deviceCs1WithDeviceModulesSpecification
      = new DomainLayer.Specifications.DeviceWithDeviceModulesSpecification();

  /// <summary>
  /// Passed through unchanged to the temporary deploy processor.
  /// </summary>
  private readonly ITargetPathProvider _targetPathProvider;

  /// <summary>
  /// Dependencies are checked in declaration order, and the first null one throws
  /// ArgumentNullException with its parameter name.
  /// </summary>
  public TargetPlatformRulesFactory(
    IReadFromFileService readFromFileService,
    IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository,
    IParametersFromContainersMatchingSerializer parametersFromContainersMatchingSerializer,
    IProjectSettingsModelRepository projectSettingsModelRepository,
    IDrawingDocumentRepository drawingDocumentRepository,
    ITargetPathProvider targetPathProvider)
  {
    _readFromFileService = readFromFileService
                           ?? throw new ArgumentNullException(nameof(readFromFileService));

    _parametersFromContainersMatchingRepository = parametersFromContainersMatchingRepository
                                                  ?? throw new ArgumentNullException(
                                                    nameof(parametersFromContainersMatchingRepository));

    _parametersFromContainersMatchingSerializer = parametersFromContainersMatchingSerializer
                                                  ?? throw new ArgumentNullException(
                                                    nameof(parametersFromContainersMatchingSerializer));

    _projectSettingsModelRepository = projectSettingsModelRepository
                                      ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));

    _drawingDocumentRepository = drawingDocumentRepository
                                      ?? throw new ArgumentNullException(nameof(drawingDocumentRepository));

    _targetPathProvider = targetPathProvider ?? throw new ArgumentNullException(nameof(targetPathProvider));
  }

  /// <summary>
  /// Создает исполнитель операций обновления поведения программы при изменении целевой платформы.
  /// </summary>
  /// <param name="from">Исходное устройство.</param>
  /// <param name="to">Устройство назначения.</param>
  /// <param name="view">Основное представление.</param>
  /// <param name="moduleVisualization">Визуализатор.</param>
  /// <param name="loadVisualizationModuleService">Сервис объекта, представляющего описание устройства из бинарного файла.</param>
  /// <param name="showingMessage">Отображатель сообщений.</param>
  /// <returns>Объект класса <see cref="IChangeTargetPlatformRulesExecutor"/>, созданный в соответствии
  /// с правилами перехода на исходное устройство к устройству назначения.</returns>
  /// <exception cref="InvalidOperationException">Текущий документ равен null.</exception>
  public async Task<IChangeTargetPlatformRulesExecutor> CreateRulesExecutorByPlatformTransition(
    DeviceDescription from,
    DeviceDescription to,
    IFormView view,
    IModuleVisualization moduleVisualization,
    ILoadVisualizationModuleService loadVisualizationModuleService,
    IShowingMessage showingMessage)
  {
    // The family pairs are tested in a fixed order and the first pair that both devices satisfy
    // wins. If the two devices satisfy no common specification, no branch matches and the bare
    // InvalidOperationException at the end is thrown.
    if (_deviceContainerVer1Specification.IsSatisfied(from) && _deviceContainerVer1Specification.IsSatisfied(to))
    {
      return CreateExecutorForCs1ToCs1Transition(from, to, view, loadVisualizationModuleService, moduleVisualization, showingMessage);
    }

    if (_deviceContainerVer2Specification.IsSatisfied(from) && _deviceContainerVer2Specification.IsSatisfied(to))
    {
      // Only the Ver2 path awaits, because it may read the matching file from disk and loads
      // stored macros.
      return await CreateExecutorForCs2ToCs2Transition(from, to, view, moduleVisualization, loadVisualizationModuleService);
    }

    if (_defaultDeviceFamilySpecification.IsSatisfied(from) && _defaultDeviceFamilySpecification.IsSatisfied(to))
    {
      return CreateExecutorForDefaultSystemToDefaultSystemTransition(from, to, view);
    }

    throw new InvalidOperationException();
  }

  /// <summary>
  /// Создает исполнитель операций обновления поведения программы между устройствами Ver1.
  /// </summary>
  /// <param name="from">Исходное устройство.</param>
  /// <param name="to">Устройство назначения.</param>
  /// <param name="view">Основное представление.</param>
  /// <param name="loadVisualizationModuleService">Сервис объекта, представляющего описание устройства из бинарного файла.</param>
  /// <param name="moduleVisualization">Визуализатор.</param>
  /// <param name="showingMessage">Отображатель сообщений.</param>
  /// <returns>Объект класса <see cref="IChangeTargetPlatformRulesExecutor"/>, созданный в соответствии
  /// с правилами перехода на исходное устройство к устройству назначения.</returns>
  /// <exception cref="InvalidOperationException">Текущий документ равен null.</exception>
  private IChangeTargetPlatformRulesExecutor CreateExecutorForCs1ToCs1Transition(
    DeviceDescription from,
    DeviceDescription to,
    IFormView view,
    ILoadVisualizationModuleService loadVisualizationModuleService,
    IModuleVisualization moduleVisualization,
    IShowingMessage showingMessage)
  {
    // Throws InvalidOperationException when the view has no project document; every selector below
    // is bound to this project's variable manager.
    var project = view.GetProjectDocument() ?? throw new InvalidOperationException();

    var selectReferencesFromDeviceModulesService = new ApplicationLayer.TargetPlatformTransition.SelectReferencesFromDeviceModulesService(
      project.ManagerInfoVariables);

    var selectReferencesFromRemoteDevicesService = new ApplicationLayer.TargetPlatformTransition.SelectReferencesFromRemoteDevicesService(
      project.ManagerInfoVariables);

    var selectNetworkVariablesService = new SelectNetworkVariablesService(
      project.ManagerInfoVariables);

    // Built eagerly, but it only takes part if it is handed to the interface module rule below.
    var deviceModuleRule = new DomainLayer.TargetPlatformTransition.DeviceModuleRule(
      _projectSettingsModelRepository.GetDeviceExtensionModels(),
      new RemoveDeviceModulesService(project),
      selectReferencesFromDeviceModulesService);

    // The device module rule is linked only when the source has device modules and the target has
    // none. For example, modules on both devices or on neither give null, and the device module
    // rule is left out of the chain.
    var interfaceModuleRule = new InterfaceModuleRule(
      _projectSettingsModelRepository.GetModbusProtocolInterfaces(),
      _projectSettingsModelRepository.GetAllModbusDevices(),
      project,
      selectReferencesFromRemoteDevicesService,
      selectNetworkVariablesService,
      _deviceCs1WithDeviceModulesSpecification.IsSatisfied(from)
      && !_deviceCs1WithDeviceModulesSpecification.IsSatisfied(to)
        ? deviceModuleRule
        : null);

    // By default the interface module rule is the innermost processor.
    IExecuteChangeTargetPlatformRuleProcessor executor = interfaceModuleRule;

    // This condition is an exclusive or: a visualization rule wraps the interface module rule only
    // when exactly one device has a visualization module. When both have one, or neither does, the
    // interface module rule stays innermost. The Ver2 path uses an inclusive or instead.
    if (from.DeviceFamily.HasVisualizationModule() && !to.DeviceFamily.HasVisualizationModule()
        || !from.DeviceFamily.HasVisualizationModule() && to.DeviceFamily.HasVisualizationModule())
    {
      executor = new ApplicationLayer.TargetPlatformTransition.VisualizationRule(
        from,
        project.ManagerInfoVariables,
        _deviceContainerVer1Specification,
        loadVisualizationModuleService,
        moduleVisualization,
        _projectSettingsModelRepository,
        new ModelInfoCollectionBuilder(to, null),
        interfaceModuleRule);
    }

    // The nesting runs input filter, clocks, service variables, input/output, then algorithm
    // properties, whose successor is the executor chosen above. The I/O device factory and its
    // module host for the target sit inside a Lazy, so they are built only when the rule first
    // reads the Lazy's value.
    return new ChangeTargetPlatformRulesChainExecutor(new InputFilterPlatformRule(
      project,
      new ClocksPlatformRule(
        project,
        view,
        new ServiceVariablesRule(
          project,
          new InputOutputRule(
            project,
            from,
            new Lazy<IExtendedInputOutputDeviceFactory>(() =>
              new ExtendedInputOutputDeviceFactory(
                new InputOutputModuleHostFactory(to),
                new ApplicationLayer.Services.DetermineInputOutputPinTypeService())),
            new AlgorithmPropertiesRule(
              from,
              _deviceContainerVer1Specification,
              _projectSettingsModelRepository,
              new ModelInfoCollectionBuilder(to, null),
              executor))))));
  }

  /// <summary>
  /// Создает исполнитель операций обновления поведения программы между устройствами семейства по умолчанию.
  /// </summary>
  /// <param name="from">Исходное устройство.</param>
  /// <param name="to">Устройство назначения.</param>
  /// <param name="view">Основное представление.</param>
  /// <returns>Объект класса <see cref="IChangeTargetPlatformRulesExecutor"/>, созданный в соответствии
  /// с правилами перехода на исходное устройство к устройству назначения.</returns>
  /// <exception cref="InvalidOperationException">Текущий документ равен null.</exception>
  private static IChangeTargetPlatformRulesExecutor CreateExecutorForDefaultSystemToDefaultSystemTransition(
    DeviceDescription from,
    DeviceDescription to,
    IFormView view)
  {
    // Same null-project check as the other paths.
    var project = view.GetProjectDocument() ?? throw new InvalidOperationException();

    // Each rule gets null in the successor slot that the other paths use for chaining, so the list
    // order alone fixes the sequence passed to the sequential executor. No device-module,
    // interface, algorithm or visualization rules take part here.
    return new ChangeTargetPlatformRulesSequentialExecutor(new List<IChangeTargetPlatformRule>
    {
      new InputFilterPlatformRule(project, null),
      new ClocksPlatformRule(project, view, null),
      new ServiceVariablesRule(project, null),
      new InputOutputRule(
        project,
        from,
        new Lazy<IExtendedInputOutputDeviceFactory>(() =>
          new ExtendedInputOutputDeviceFactory(
            new InputOutputModuleHostFactory(to),
            new ApplicationLayer.Services.DetermineInputOutputPinTypeService())),
        null),
    });
  }

  /// <summary>
  /// Создает исполнитель операций обновления поведения программы между устройствами Ver2.
  /// </summary>
  /// <param name="from">Исходное устройство.</param>
  /// <param name="to">Устройство назначения.</param>
  /// <param name="view">Основное представление.</param>
  /// <param name="moduleVisualization">Визуализатор.</param>
  /// <param name="loadVisualizationModuleService">Сервис объекта, представляющего описание устройства из бинарного файла.</param>
  /// <returns>Объект класса <see cref="IChangeTargetPlatformRulesExecutor"/>, созданный в соответствии
  /// с правилами перехода на исходное устройство к устройству назначения.</returns>
  /// <exception cref="InvalidOperationException">Текущий документ равен null.</exception>
  [SuppressMessage(
    "ReSharper",
    "IdentifierTypo",
    Justification = "'CS2' is agreed name for device family")]
  private async Task<IChangeTargetPlatformRulesExecutor> CreateExecutorForCs2ToCs2Transition(
   DeviceDescription from,
   DeviceDescription to,
   IFormView view,
   IModuleVisualization moduleVisualization,
   ILoadVisualizationModuleService loadVisualizationModuleService)
  {
    // Repositories are built first because several rules share them. The target template
    // repository reads from the temporary bin path, while the source one uses default settings,
    // and both description repositories wrap the same project settings repository.
    var project = view.GetProjectDocument() ?? throw new InvalidOperationException();

    var targetDeviceContainerTemplateRepository = CreateTargetDeviceContainerTemplateRepository(to);
    var targetDeviceDescriptionRepository = new DeviceDescriptionRepository(to, _projectSettingsModelRepository);
    var descriptionItemRepository = CreateDescriptionItemRepository(to);
    // The linker repository reads from the temporary bin path. The 'as ContainersVer2System' cast
    // yields null when the target family is another type, and that null is passed on as is.
    var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(
      descriptionItemRepository,
      to.DeviceFamily as ContainersVer2System,
      Options.Create(new LinkerDescriptionItemRepositorySettings
      {
        BaseBinDevicePath = JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath
      }));
    var sourceDeviceDescriptionRepository = new DeviceDescriptionRepository(from, _projectSettingsModelRepository);
    var sourceDeviceContainerTemplateRepository = CreateSourceDeviceContainerTemplateRepository(from);

    // The rules below are built from the innermost outward, each receiving the one built before
    // it. From outside in, the result is input filter, temporary deploy, input/output, bit-mask
    // parameters, container changes, variable references, slave devices, optional visualization,
    // PID regulator, and finally device modules.
    var deviceModuleRule = CreateDeviceModuleRuleCs2(project);
    // Awaited because it gathers drawing documents and loads stored macros before the rule is
    // built.
    var pidRegRule = await CreatePidRegRule(view, deviceModuleRule);

    // If either device has a visualization module, the helper decides what to return. When only
    // the target has one, the helper returns pidRegRule unchanged, which gives the same outcome as
    // the false branch.
    var processor = from.DeviceFamily.HasVisualizationModule() || to.DeviceFamily.HasVisualizationModule()
                ? CreateVisualizationRuleForCs2(from, to, loadVisualizationModuleService, moduleVisualization, project.ManagerInfoVariables, pidRegRule)
                : pidRegRule;

    var slaveDeviceRule = CreateSlaveDevicesRule(project, processor);

    // Awaited because it may read the matching file before the reference services are built.
    var variableReferenceFromContainerRule = await CreateVariableReferenceFromContainerRule(
      project.ManagerInfoVariables,
      sourceDeviceDescriptionRepository,
      targetDeviceDescriptionRepository,
      sourceDeviceContainerTemplateRepository,
      targetDeviceContainerTemplateRepository,
      linkerDescriptionItemRepository,
      view,
      slaveDeviceRule);

    var containerChangesRule = CreateContainerChangesRule(
      sourceDeviceDescriptionRepository,
      targetDeviceDescriptionRepository,
      sourceDeviceContainerTemplateRepository,
      targetDeviceContainerTemplateRepository,
      variableReferenceFromContainerRule);

    var bitMaskContainerParametersRule = CreateBitMaskContainerParametersRule(
      targetDeviceDescriptionRepository,
      targetDeviceContainerTemplateRepository,
      containerChangesRule);


    // The temporary-deployed target loader gets the target description item repository and the
    // same possibly-null Ver2 family cast.
    var inputOutputRule = CreateInputOutputRuleForCs2(
      from,
      to,
      project,
      targetDeviceContainerTemplateRepository,
      new LoadTemporaryDeployedTargetService(descriptionItemRepository, to.DeviceFamily as ContainersVer2System),
      linkerDescriptionItemRepository,
      targetDeviceDescriptionRepository,
      bitMaskContainerParametersRule);

    // Built last around the input/output rule. It receives both template repositories, the shared
    // matching repository and commands from the command factory created once per instance.
    var targetTemporaryDeployProcessor = CreateTargetTemporaryDeployProcessor(
      sourceDeviceContainerTemplateRepository,
      targetDeviceContainerTemplateRepository,
      inputOutputRule);

    return new ChangeTargetPlatformRulesChainExecutor(new InputFilterPlatformRule(project, targetTemporaryDeployProcessor));
  }

  /// <summary>
  /// Unlike the Ver1 version, this device module rule takes its own device-modules specification
  /// and a reference selector that also consults project settings.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateDeviceModuleRuleCs2(DrawingDocument project)
  {
    return new DomainLayer.ContainersVer2.TargetPlatformTransition.DeviceModuleRule(
      _projectSettingsModelRepository.GetDeviceExtensionModels(),
      new DomainLayer.ContainersVer2.Specifications.DeviceWithDeviceModulesSpecification(),
      new RemoveDeviceModulesService(project),
      new ApplicationLayer.ContainersVer2.TargetPlatformTransition.SelectReferencesFromDeviceModulesService(
        project.ManagerInfoVariables,
        _projectSettingsModelRepository));
  }

  /// <summary>
  /// The document list is fully gathered before the rule is constructed, because the rule takes the
  /// finished list.
  /// </summary>
  private async Task<IExecuteChangeTargetPlatformRuleProcessor> CreatePidRegRule(
    IFormView view,
    IExecuteChangeTargetPlatformRuleProcessor previousProcessor)
  {
    return new PidRegElementRule(
      await GetDrawingDocuments(view),
      new PidRegSupportSpecification(),
      new DocumentWithPidRegSpecification(),
      previousProcessor);
  }

  /// <summary>
  /// The remote-device reference selector and the network-variable selector are both bound to the
  /// project's variable manager.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateSlaveDevicesRule(
    DrawingDocument project,
    IExecuteChangeTargetPlatformRuleProcessor previousProcessor)
  {
    return new SlaveDeviceRule(
      _projectSettingsModelRepository,
      new ApplicationLayer.ContainersVer2.TargetPlatformTransition.SelectReferencesFromRemoteDevicesService(
        project.ManagerInfoVariables),
      new SelectNetworkVariablesService(project.ManagerInfoVariables),
      project,
      previousProcessor);
  }

  private async Task<IExecuteChangeTargetPlatformRuleProcessor> CreateVariableReferenceFromContainerRule(
    IVariableManager variableManager,
    IDeviceDescriptionRepository sourceDeviceDescriptionRepository,
    IDeviceDescriptionRepository targetDeviceDescriptionRepository,
    IContainerTemplateRepository sourceDeviceContainerTemplateRepository,
    IContainerTemplateRepository targetDeviceContainerTemplateRepository,
    ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
    IFormView formView,
    IExecuteChangeTargetPlatformRuleProcessor processor)
  {
    // The matching file is looked up in the device bin folder, not in the temporary folder used
    // for the target.
    var parametersMatchingFile = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, "param_uids_changes.json");

    // When the file is absent, no deserialization happens and the rule is still built.
    if (File.Exists(parametersMatchingFile))
    {
      // The delegate reads the whole stream into one string, and the reader is disposed once
      // reading ends.
      var json = await _readFromFileService.ReadAsync<string>(parametersMatchingFile, async stream =>
      {
        using var reader = new StreamReader(stream);
        return await reader.ReadToEndAsync();
      });

      // The raw text is wrapped in the infrastructure serializer type aliased at the top and
      // passed to the matching serializer.
      _parametersFromContainersMatchingSerializer.Deserialize(new ParametersFromContainersMatchingDataSerializer(json));
    }

    // Deletion candidates are found using only the target-side repositories and the linker
    // description items.
    var selectReferencesToDeleteService = CreateSelectReferencesToDeleteService(
      variableManager,
      targetDeviceContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      linkerDescriptionItemRepository);

    // Recreation receives both source and target repositories together with the matching
    // repository and the form view.
    var recreateReferencesService = CreateRecreateReferencesService(
      variableManager,
      sourceDeviceContainerTemplateRepository,
      sourceDeviceDescriptionRepository,
      targetDeviceContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      _projectSettingsModelRepository,
      _parametersFromContainersMatchingRepository,
      formView);

    return new VariableReferenceFromContainerRule(
      selectReferencesToDeleteService,
      recreateReferencesService,
      processor);
  }

  private ISelectReferencesToDeleteService CreateSelectReferencesToDeleteService(
    IVariableManager variableManager,
    IContainerTemplateRepository containerTemplateRepository,
    IDeviceDescriptionRepository deviceDescriptionRepository,
    ILinkerDescriptionItemRepository linkerDescriptionItemRepository)
  {
    return new SelectReferencesToDeleteService(
      variableManager,
      containerTemplateRepository,
      deviceDescriptionRepository,
      linkerDescriptionItemRepository,
      new FindDescriptorSectionService(),
      new DomainLayer.ContainersVer2.Services.FindNodeIndexService(),
      _projectSettingsModelRepository);
  }

  /// <summary>
  /// The project settings repository arrives both as a parameter and, for the name and path
  /// generators, from the field. The only caller passes the field itself, so all three are the same
  /// instance.
  /// </summary>
  private IRecreateReferencesService CreateRecreateReferencesService(
    IVariableManager variableManager,
    IContainerTemplateRepository sourceContainerTemplateRepository,
    IDeviceDescriptionRepository sourceDeviceDescriptionRepository,
    IContainerTemplateRepository targetContainerTemplateRepository,
    IDeviceDescriptionRepository targetDeviceDescriptionRepository,
    IProjectSettingsModelRepository projectSettingsModelRepository,
    IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository,
    IFormView formView)
  {
    return new RecreateReferencesService(
      variableManager,
      sourceContainerTemplateRepository,
      sourceDeviceDescriptionRepository,
      targetContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      projectSettingsModelRepository,
      parametersFromContainersMatchingRepository,
      new GenerateContainerInstanceNameService(_projectSettingsModelRepository),
      new GenerateContainerParameterPathService(_projectSettingsModelRepository),
      new DefaultUpdateProgramService(formView));
  }

  /// <summary>
  /// Both services are bound to the main device instance read at build time. The missed-parameters
  /// service uses only target-side repositories, while the update service uses both sides plus the
  /// matching repository.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateContainerChangesRule(
    IDeviceDescriptionRepository sourceDeviceDescriptionRepository,
    IDeviceDescriptionRepository targetDeviceDescriptionRepository,
    IContainerTemplateRepository sourceDeviceContainerTemplateRepository,
    IContainerTemplateRepository targetDeviceContainerTemplateRepository,
    IExecuteChangeTargetPlatformRuleProcessor previousProcessor)
  {
    var missedChangedParametersService = new SelectMissedChangedParametersService(
      _projectSettingsModelRepository.GetMainDeviceInstance(),
      targetDeviceContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      new FindDescriptorSectionService());

    var updateContainerParameterChangesService = new UpdateContainerParameterChangesService(
      _projectSettingsModelRepository.GetMainDeviceInstance(),
      sourceDeviceContainerTemplateRepository,
      sourceDeviceDescriptionRepository,
      targetDeviceContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      _parametersFromContainersMatchingRepository);

    return new ContainerChangesRule(
      missedChangedParametersService,
      updateContainerParameterChangesService,
      previousProcessor);
  }

  /// <summary>
  /// Bound to the main device instance and the target-side repositories only.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateBitMaskContainerParametersRule(
    IDeviceDescriptionRepository targetDeviceDescriptionRepository,
    IContainerTemplateRepository targetDeviceContainerTemplateRepository,
    IExecuteChangeTargetPlatformRuleProcessor previousProcessor)
  {
    return new BitMaskContainerParametersRule(
      _projectSettingsModelRepository.GetMainDeviceInstance(),
      targetDeviceContainerTemplateRepository,
      targetDeviceDescriptionRepository,
      previousProcessor);
  }

  /// <summary>
  /// The processor defaults to null, which leaves this rule without a successor; the Ver2 path
  /// passes the bit-mask rule.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateInputOutputRuleForCs2(
    DeviceDescription from,
    DeviceDescription to,
    DrawingDocument project,
    IContainerTemplateRepository containerTemplateRepository,
    ILoadTemporaryDeployedTargetService loadTemporaryDeployedTargetService,
    ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
    IDeviceDescriptionRepository targetDeviceDescriptionRepository,
    IExecuteChangeTargetPlatformRuleProcessor? processor = null)
  {
    // Everything inside the Lazy is deferred until the rule first reads the Lazy's value, and then
    // it happens once. This includes creating the module host and the linker item load in
    // CreateDeterminePinTypeService.
    return new InputOutputRule(
      project,
      from,
      new Lazy<IExtendedInputOutputDeviceFactory>(() =>
        new ExtendedInputOutputDeviceFactory(
          new InputOutputParameterModuleHostFactory(
            to,
            containerTemplateRepository,
            _projectSettingsModelRepository,
            loadTemporaryDeployedTargetService),
            CreateDeterminePinTypeService(
            linkerDescriptionItemRepository,
            containerTemplateRepository,
            targetDeviceDescriptionRepository))),
      processor);
  }

  /// <summary>
  /// The deploy and clean-up commands come from the command factory created once per instance with
  /// the temporary bin path.
  /// </summary>
  private IExecuteChangeTargetPlatformRuleProcessor CreateTargetTemporaryDeployProcessor(
    IContainerTemplateRepository sourceContainerTemplateRepository,
    IContainerTemplateRepository targetContainerTemplateRepository,
    IExecuteChangeTargetPlatformRuleProcessor previousProcessor)
  {
    return new TargetTemporaryDeployProcessor(
      _targetPathProvider,
      _deploymentTargetCommandFactory.CreateDeployCommand(),
      _deploymentTargetCommandFactory.CreateCleanUpDeploymentCommand(),
      sourceContainerTemplateRepository,
      targetContainerTemplateRepository,
      _parametersFromContainersMatchingRepository,
      previousProcessor);
  }

  private ApplicationLayer.ContainersVer2.DetermineInputOutputPinTypeService CreateDeterminePinTypeService(
    ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
    IContainerTemplateRepository containerTemplateRepository,
    IDeviceDescriptionRepository targetDeviceDescriptionRepository)
  {
    // LoadLinkDescriptionItems runs when this service is built, and its result is wrapped in a
    // linker entries repository.
    return new ApplicationLayer.ContainersVer2.DetermineInputOutputPinTypeService(
      containerTemplateRepository,
      new LinkerEntriesRepository(linkerDescriptionItemRepository.LoadLinkDescriptionItems()),
      new FindDescriptorSectionService(),
      new DomainLayer.ContainersVer2.Services.FindNodeIndexService(),
      new FindNodeValueService(),
      targetDeviceDescriptionRepository,
      new ContainerChangesModelRepository(_projectSettingsModelRepository),
      _projectSettingsModelRepository);
  }

  /// <summary>
  /// Source templates use default repository settings, so they are not read from the temporary bin
  /// path.
  /// </summary>
  private static IContainerTemplateRepository CreateSourceDeviceContainerTemplateRepository(DeviceDescription from)
  {
    return CreateContainerTemplateRepository(
      from,
      new ContainerTemplateRepositorySettings());
  }

  /// <summary>
  /// Target templates are read from the temporary bin path, the same path given to the deployment
  /// command factory.
  /// </summary>
  private static IContainerTemplateRepository CreateTargetDeviceContainerTemplateRepository(DeviceDescription to)
  {
    return CreateContainerTemplateRepository(
      to,
      new ContainerTemplateRepositorySettings
      {
        BaseBinDevicePath = JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath
      });
  }

  private static IContainerTemplateRepository CreateContainerTemplateRepository(
    DeviceDescription deviceDescription,
    ContainerTemplateRepositorySettings settings)
  {
    // One serializer carries the device's code page and is shared by the file repository and the
    // template repository.
    var containerRepository = new DescriptionItemSerializer { CodePage = deviceDescription.CodePage };
    return new ContainerTemplateRepository(
      new DescriptionItemFileRepository(containerRepository),
      containerRepository,
      Options.Create(settings));
  }

  private static IDescriptionItemRepository CreateDescriptionItemRepository(DeviceDescription to)
  {
    // Builds a separate serializer instance set to the target's code page.
    return new DescriptionItemFileRepository(new DescriptionItemSerializer { CodePage = to.CodePage });
  }

  /// <summary>
  /// Создает исполнитель операций обновления поведения для операций визуализации.
  /// </summary>
  /// <param name="from">Исходное устройство.</param>
  /// <param name="to">Устройство назначения.</param>
  /// <param name="loadVisualizationModuleService">Сервис по загрузке модуля визуализации.</param>
  /// <param name="moduleVisualization">Визуализатор.</param>
  /// <param name="variableManager">Менеджер переменных.</param>
  /// <param name="processor">Обработчик правил.</param>
  /// <returns>Исполнитель операций обновления поведения для операций визуализации.</returns>
  /// <exception cref="InvalidOperationException">Neither source nor target supports visualization.</exception>
  private IExecuteChangeTargetPlatformRuleProcessor CreateVisualizationRuleForCs2(
    DeviceDescription from,
    DeviceDescription to,
    ILoadVisualizationModuleService loadVisualizationModuleService,
    IModuleVisualization moduleVisualization,
    IVariableManager variableManager,
    IExecuteChangeTargetPlatformRuleProcessor? processor = null)
  {
    // The local helpers recompute HasVisualizationModule on each call. The four source/target
    // combinations map to the three returns and the final throw below.
    bool IsVisualizationSupportedByBothDevices() =>
      from.DeviceFamily.HasVisualizationModule() &&
      to.DeviceFamily.HasVisualizationModule();

    bool IsOnlySourceDeviceSupportsVisualization() =>
      from.DeviceFamily.HasVisualizationModule() && !to.DeviceFamily.HasVisualizationModule();

    bool IsOnlyTargetDeviceSupportsVisualization() =>
      !from.DeviceFamily.HasVisualizationModule() && to.DeviceFamily.HasVisualizationModule();

    if (IsVisualizationSupportedByBothDevices())
    {
      // Both devices support visualization, so the rule is given the visualizer.
      return new ApplicationLayer.ContainersVer2
        .TargetPlatformTransition.VisualizationRule(
          from,
          loadVisualizationModuleService,
          variableManager,
          _deviceContainerVer2Specification,
          moduleVisualization,
          processor);
    }

    if (IsOnlySourceDeviceSupportsVisualization())
    {
      // Only the source supports visualization, so the same rule type is built with null in place
      // of the visualizer.
      return new ApplicationLayer.ContainersVer2
        .TargetPlatformTransition.VisualizationRule(
          from,
          loadVisualizationModuleService,
          variableManager,
          _deviceContainerVer2Specification,
          null,
          processor);
    }

    if (IsOnlyTargetDeviceSupportsVisualization())
    {
      // Only the target supports visualization, so no visualization rule is added and the given
      // processor, possibly null, is returned.
      return processor;
    }

    // Reached only when neither device has a visualization module. The Ver2 path checks for at
    // least one beforehand, so that path does not reach this throw.
    throw new InvalidOperationException($"Neither source nor target supports visualization");
  }

  private async Task<IReadOnlyList<DrawingDocument>> GetDrawingDocuments(IFormView view)
  {
    // Walks each docked document's client, keeps view panels, expands all their views and keeps
    // the drawing documents. Grouping by UniqueId keeps the first document per id, so a document
    // shown in two views appears once.
    var documentsById = view.DockManager.DocumentManager.Documents
      .Select(item => item.Client)
      .OfType<IViewPanel>()
      .SelectMany(item => item.GetAllViews())
      .Select(item => item.Document)
      .OfType<DrawingDocument>()
      .GroupBy(item => item.UniqueId)
      .ToDictionary(
        group => group.Key,
        group => group.First());

    // Macros are added with TryAdd, so a macro whose id already belongs to an open document is
    // skipped and the open instance is kept. For example, open ids {A, B} and macro ids {B, C}
    // give A and B from the views and C from the macros.
    await foreach (Macro item in _drawingDocumentRepository.LoadAllMacros())
    {
      documentsById.TryAdd(item.UniqueId, item);
    }

    return documentsById.Values.ToList();
  }
}
