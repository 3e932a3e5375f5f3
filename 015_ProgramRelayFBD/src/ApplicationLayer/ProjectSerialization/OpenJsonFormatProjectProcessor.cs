/*
 * Opens a stored project through the drawing-document repository and rebuilds it into a working
 * document. It disables the main window, deploys the device target, loads the document and buffers
 * every macro, and checks the saved application version. It then registers the document, runs the
 * deserialize commands with the metadata handlers active, restores mapping parameters and
 * initializes each element. Last, it adds the macros to the library and clears history. The
 * finally block always re-enables the window and restores the default form state. Warnings
 * collected during the load are reported only after a load that does not throw.
 */
using Jalmenex.ExternalInterfaces;
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using CommandProcessor;
using DomainEvents = DomainTemplates.DomainEvents;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

public sealed class OpenJsonFormatProjectProcessor : BaseOpenDifferentProjectCommandProcessor, IOpenProjectCommandProcessor<OpenProjectCommandVer2>
{
    /// <summary>
    /// Created in the constructor rather than injected, so every instance uses its own version
    /// checker.
    /// </summary>
    private readonly CanOpenProjectService _canOpenProjectService;
    private readonly ISerializationView _mainView;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;
    private readonly Device _device;
    private readonly ILibraryPresenter _libraryPresenter;
    private readonly IInitializeElementService _initializeElement;
    private readonly DeployMainDeviceTargetService _deployMainDeviceTargetService;
    private readonly DomainTemplates.IDomainEventHandler<FunctionMetaDataInitialized> _functionMetaDataInitializedHandler;
    private readonly DomainTemplates.IDomainEventHandler<FunctionBlockMetaDataInitialized> _fbMetaDataInitializedHandler;
    private readonly IRestoreMappingParametersService _restoreMappingParametersByNetworkVariablesService;
    private readonly ICommandProcessor _stContextProcessor;
    private readonly IInitializeStElementService _initializeStElementService;

    /// <summary>
    /// Only the repository and the mapping restore service are null-checked here; the other
    /// dependencies are stored as given.
    /// </summary>
    public OpenJsonFormatProjectProcessor(ISerializationView mainView,
        IDrawingDocumentRepository drawingDocumentRepo,
        Device device,
        ILibraryPresenter libraryPresenter,
        IInitializeElementService initializeElement,
        DeployMainDeviceTargetService deployMainDeviceTargetService,
        DomainTemplates.IDomainEventHandler<FunctionMetaDataInitialized> functionMetaDataInitializedHandler,
        DomainTemplates.IDomainEventHandler<FunctionBlockMetaDataInitialized> fbMetaDataInitializedHandler,
        IRestoreMappingParametersService restoreMappingParametersByNetworkVariablesService,
        ICommandProcessor stContextProcessor,
        IInitializeStElementService initializeStElementService
    )
    {
        _mainView = mainView;
        _drawingDocumentRepo = drawingDocumentRepo ?? throw new ArgumentNullException(nameof(drawingDocumentRepo));
        _device = device;
        _libraryPresenter = libraryPresenter;
        _initializeElement = initializeElement;
        _deployMainDeviceTargetService = deployMainDeviceTargetService;
        _functionMetaDataInitializedHandler = functionMetaDataInitializedHandler;
        _fbMetaDataInitializedHandler = fbMetaDataInitializedHandler;
        _restoreMappingParametersByNetworkVariablesService = restoreMappingParametersByNetworkVariablesService ?? throw new ArgumentNullException(nameof(restoreMappingParametersByNetworkVariablesService));
        _stContextProcessor = stContextProcessor;
        _initializeStElementService = initializeStElementService;
        _canOpenProjectService = new CanOpenProjectService();
    }


    /// <summary>
    /// Returns the loaded document. Any exception propagates after the finally block runs, so no
    /// warning message is written and nothing is returned on failure.
    /// </summary>
    public async Task<DrawingDocument> Handle(OpenProjectCommandVer2 openCommand)
    {
        var mainPresenter = _mainView.Presenter;
        DrawingDocument doc = null;

        // Clears the shared collector first, so the warning text built at the end holds only what
        // this load produced.
        WarningCollector.Clear();
        mainPresenter.ChangeMainFormState(DeserializingMainFormState.Instance);

        try
        {
            var loadedMacros = new List<Macro>();

            _mainView.Window.Enabled = false;
            // The first progress phase counts macros: each macro yielded by the loop below adds
            // one step up to this maximum.
            openCommand.ProgressPresenter.MaxValue = _drawingDocumentRepo.GetMacroCount();
            openCommand.ProgressPresenter.Text = Resources.String643;

            var projectDevValue = _drawingDocumentRepo.GetProjectDevValue();
            _deployMainDeviceTargetService.DeployByDevValue(projectDevValue);

            openCommand.ProgressPresenter.IsMarqueStyle = true;
            // Marquee style is used while the document loads because this step reports no count of
            // its own.
            doc = await _drawingDocumentRepo.LoadProjectDocument(openCommand.DynamicInOutProxy, _device);
            openCommand.ProgressPresenter.IsMarqueStyle = false;

            // Macros are held in a list and reach the library only after the elements are
            // initialized. A failure before that leaves the library without any of them.
            await foreach (var macro in _drawingDocumentRepo.LoadAllMacros())
            {
                openCommand.ProgressPresenter.Report(openCommand.ProgressPresenter.Value + 1);
                loadedMacros.Add(macro);
            }

            // Runs before the document is added to the scheme collection, so a rejected document
            // is never registered.
            CheckProjectVersion(doc);
            mainPresenter.AddDocumentToSchemeCollection(doc);

            // The name comes from the file name alone, so "plant.json" becomes "plant".
            doc.Name = Path.GetFileNameWithoutExtension(openCommand.FileName);
            openCommand.ProgressPresenter.Text = Resources.String646;
            // Resets progress to zero for the deserialize and element phases.
            openCommand.ProgressPresenter.Report(0);

            // Both handlers are registered only for the deserialize commands. Disposing the
            // combined registration at the end of the block removes them, even if the commands
            // throw.
            using (DomainEvents.RegisterHandler<FunctionMetaDataInitialized>(_functionMetaDataInitializedHandler.Handle)
                .Union(DomainEvents.RegisterHandler<FunctionBlockMetaDataInitialized>(_fbMetaDataInitializedHandler.Handle)))
            {
                openCommand.SerializationPresenter.ExecuteDeserializeCommands();
            }

            _restoreMappingParametersByNetworkVariablesService.Restore(doc.ManagerInfoVariables);

            // Only Element nodes of the active layer are collected. The progress maximum is set to
            // their count for the initialization pass that follows.
            var elements = doc.ActiveLayer.Nodes.OfType<Element>().ToList();
            openCommand.ProgressPresenter.MaxValue = elements.Count;

            _initializeStElementService.InitializeElementDesriptions(elements);
            await InitializeElements(elements, openCommand.ProgressPresenter, _initializeElement)
                .WithAggregatedExceptions();


            foreach (var macro in loadedMacros)
            {
                _libraryPresenter.AddMacroInstance(macro);
            }

            // The document must provide a HistoryManager; without one the load fails here with
            // InvalidOperationException.
            var historyManager = (doc.GetServiceOfType(typeof(HistoryManager)) as HistoryManager)
                                 ?? throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, "HistoryManager"));
            // Resetting history makes the loaded state the starting point for undo.
            historyManager.Reset();
            
            doc.SmartRefreshAllViews();
            // Cleared after the views refresh, so the load itself does not count as an unsaved
            // change.
            doc.IsModified = false;
        }
        finally
        {
            _mainView.Window.Enabled = true;
            mainPresenter.ChangeMainFormState(new DefaultMainFormState(_stContextProcessor));

            // The document is null if loading failed before LoadProjectDocument returned.
            // Otherwise it gets the update service even when a later step threw.
            if (doc != null)
            {
                doc.SetUpdateProgramService(new DefaultUpdateProgramService(_mainView as IUpdateUserProgramService));
            }
        }

        // Collected warnings are joined with "<br/>" and sent as a single message, and only when
        // at least one exists.
        var warning = WarningCollector.Get("<br/>");
        if (!string.IsNullOrEmpty(warning))
        {
            openCommand.MessageStreamOut.WriteMessage(string.Format(Properties.Resources.String513, warning));
        }

        return doc;
    }

    /// <summary>
    /// Throws if the version is not null or empty and cannot be parsed by Version. The checker is
    /// expected to reject a document by throwing, because its result is not used.
    /// </summary>
    private void CheckProjectVersion(DrawingDocument doc)
    {
        // A document with no stored version skips the check and opens.
        if (string.IsNullOrEmpty(doc.VersionApplication))
        {
            return;
        }
        
        var docVersion = new Version(doc.VersionApplication);
        var applicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
        _canOpenProjectService.CanOpenByVersion(docVersion, applicationVersion);
    }
}
