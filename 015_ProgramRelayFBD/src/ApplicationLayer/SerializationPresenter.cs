/*
 * Opens and saves projects and macros and exports macros and ST program elements, using the
 * services injected into the constructor. To open a project, device discovery is stopped and an
 * OpenProjectCommand is built from the storage format that the file name implies. The open
 * processor runs that command, and on success the view's project, recent files and titles are
 * updated and a paste service is attached. To save, SaveDocumentAsync dispatches by document type:
 * a project first has its other modified macros saved, then goes to the save processor as a
 * new-project command or a format-based command. Deserialization commands are queued until
 * ExecuteDeserializeCommands runs them, and the queue is emptied when the view reports that all
 * documents were closed. Export builds serializer and processor chains for macros and for ST
 * functions and function blocks.
 */
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.Behaviors;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer
{
	public sealed partial class SerializationPresenter : BasePresenter<ISerializationView>, IDocumentSerializer, ISerializationPresenter
	{
		/// <summary>
		/// Creates macros with their children in OpenMacroAsync and is also given to the
		/// SaveMacroService built in the constructor, which is why it is the first argument checked
		/// for null.
		/// </summary>
		private readonly IInitializeElementService _deserializedElementService;

		/// <summary>
		/// Not checked for null: SaveMacroAsync falls back to a DefaultErrorStreamOut when it is
		/// null, while SaveProjectAsync and the save commands receive it as it is.
		/// </summary>
		private readonly IMessageStreamOut _errorStreamOut;

		private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _openProjectCommandProcessor;

		/// <summary>
		/// Shared by the save-macro service, the macro-template handler and macro export; export
		/// casts it to the concrete DrawingDocumentRepository, so a macro export needs that type.
		/// </summary>
		private readonly IDrawingDocumentRepository _drawingDocumentRepo;

		private readonly ISaveProjectCommandProcessor _saveProjectCommandProcessor;

		/// <summary>
		/// Wraps the project save in SaveProjectAsync and is also given to the SaveMacroService.
		/// </summary>
		private readonly ISuspendViewSelectionService _suspendViewSelectionService;

		private readonly IShowSaveFileDialog _showSaveFileDialog;

		private readonly IExportToFileService _exportToFileService;

		private readonly IGenerateElementScreenshot _generateElementScreenshot;

		/// <summary>
		/// CreateExportStProgramElementProcessor casts this and the three repositories below to
		/// their serializer interfaces, so ST export needs them to implement those interfaces.
		/// </summary>
		private readonly IFunctionRepository _functionRepository;

		private readonly IFunctionMetaDataRepository _functionMetaDataRepository;

		private readonly ICommandProcessor _stContextProcessor;

		private readonly IFunctionBlockRepository _functionBlockRepository;

		private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepository;

		private readonly IImportComponentToProject _importComponentToProject;

		private readonly IDateTimeProvider _dateTimeProvider;

		private readonly IVersionPolicyRulesFactory _versionPolicyRulesFactory;

		private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

		private readonly ISaveMacroService _saveMacroService;

		/// <summary>
		/// Commands queued by AddDeserializationCommand; the ClosedAllDocuments handler empties the
		/// list.
		/// </summary>
		private readonly List<ICommand> _deserializationCommands;

		/// <summary>
		/// The extension module targets are deployed by the open chain as the project's settings
		/// are read, so the presenter does not keep their repository.
		/// </summary>
		internal SerializationPresenter(ISerializationView view,
			IInitializeElementService deserializedElementService,
			IMessageStreamOut errorStreamOut,
			IOpenProjectCommandProcessor<OpenProjectCommand> openProjectCommandProcessor,
			IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
			IDrawingDocumentRepository drawingDocumentRepo,
			ISaveProjectCommandProcessor saveProjectCommandProcessor,
			ISuspendViewSelectionService suspendViewSelectionService,
			IShowSaveFileDialog showSaveFileDialog,
			IExportToFileService exportToFileService,
			IGenerateElementScreenshot generateElementScreenshot,
			IFunctionRepository functionRepository,
			IFunctionMetaDataRepository functionMetaDataRepository,
			ICommandProcessor stContextProcessor,
			IFunctionBlockRepository functionBlockRepository,
			IFunctionBlockMetaDataRepository functionBlockMetaDataRepository,
			IImportComponentToProject importComponentToProject,
			IDateTimeProvider dateTimeProvider,
			IVersionPolicyRulesFactory versionPolicyRulesFactory,
			ITruncateNameToMaxLengthService truncateNameToMaxLengthService) : base(view)
		{
			// Only this argument and three later ones are checked; the remaining services are
			// stored as given.
			if (deserializedElementService == null)
			{
				throw new ArgumentNullException("deserializedElementService");
			}
			_deserializedElementService = deserializedElementService;
			_errorStreamOut = errorStreamOut;
			_openProjectCommandProcessor = openProjectCommandProcessor ?? throw new ArgumentNullException(nameof(openProjectCommandProcessor));
			_drawingDocumentRepo = drawingDocumentRepo ?? throw new ArgumentNullException(nameof(drawingDocumentRepo));
			_saveProjectCommandProcessor = saveProjectCommandProcessor ?? throw new ArgumentNullException(nameof(saveProjectCommandProcessor));
			_suspendViewSelectionService = suspendViewSelectionService;
			_showSaveFileDialog = showSaveFileDialog;
			_exportToFileService = exportToFileService;
			_generateElementScreenshot = generateElementScreenshot;
			_functionRepository = functionRepository;
			_functionMetaDataRepository = functionMetaDataRepository;
			_stContextProcessor = stContextProcessor;
			_functionBlockRepository = functionBlockRepository;
			_functionBlockMetaDataRepository = functionBlockMetaDataRepository;
			_importComponentToProject = importComponentToProject;
			_dateTimeProvider = dateTimeProvider;
			_versionPolicyRulesFactory = versionPolicyRulesFactory;
			_truncateNameToMaxLengthService = truncateNameToMaxLengthService;
			// The single SaveMacroService shared by SaveMacroAsync and SaveAllDocumentsButProject,
			// built from the same repository, element service and suspend service that were passed
			// in.
			_saveMacroService = new SaveMacroService(drawingDocumentRepo, deserializedElementService, suspendViewSelectionService);
			_deserializationCommands = new List<ICommand>();
			// Clearing when all documents close keeps commands queued for one project from running
			// after that project is gone.
			base.View.ClosedAllDocuments += delegate(object sender, EventArgs e)
			{
				_deserializationCommands.Clear();
			};
		}

		/// <summary>
		/// Commands are kept in the order added; adding the same command twice runs it twice.
		/// </summary>
		public void AddDeserializationCommand(ICommand command)
		{
			_deserializationCommands.Add(command);
		}

		public void ExecuteDeserializeCommands()
		{
			// Runs the queue in insertion order without emptying it, so a second call runs every
			// command again; an exception from one command stops the rest, as List.ForEach does.
			_deserializationCommands.ForEach(item => item.Execute());
		}

		public Task SaveProject(DrawingDocument project, bool saveAs = false)
		{
			// Returns the SaveProjectAsync task without awaiting it, so callers see its exceptions
			// on the task.
			return SaveProjectAsync(project, saveAs);
		}

		public string ShowSaveFileDialog(string title, string filter)
		{
			// The dialog is owned by the view's window, and its result is returned as given.
			return _showSaveFileDialog.Show(title, filter, 1, View.Window);
		}

		/// <summary>
		/// Opens the project of the file through the open chain and returns its document, or null
		/// when it was not opened; the reason is shown to the user. Device polling stops while the
		/// project is read.
		/// </summary>
		internal async Task<IDocument> OpenFileProjectAsync(string fileProject, IMessageStreamOut errorStreamOut)
		{
			// Discovery is awaited to its end before the file is read; the finally block restarts
			// it on every path, including the null returns.
			await View.Presenter.EndDiscoveringDevices();
			try
			{
				// The format is decided from the file name alone; errorStreamOut is used only when
				// it is also an IMessageAdapter, otherwise a default stream bound to the window is
				// used.
				var command = new OpenProjectCommand(new DetermineStorageFormat().DetermineByProjectFileName(fileProject), fileProject,
					errorStreamOut as IMessageAdapter ?? new InfrastructureLayer.DefaultErrorStreamOut(View.Window), View.Presenter, this);
				DrawingDocument document;
				// The handler for DeviceTargetWasDeployedEvent stays registered only while the
				// open command runs, because disposing the registration removes it.
				using (DomainTemplates.DomainEvents.RegisterHandler<DeviceTargetWasDeployedEvent>(View.Presenter.Handle))
				{
					document = await _openProjectCommandProcessor.Handle(command).WithAggregatedExceptions();
				}
				// A null document means the chain did not open the project, and nothing further is
				// set on the view.
				if (document == null)
				{
					return null;
				}
				var project = OpenedOrCreatedProject.FromFileName(fileProject, document);
				// The registration is stored on the project, so every ProjectModifiedEvent marks
				// the view's project as modified for as long as that project holds it.
				project.ProjectModifiedEventRegistered = DomainTemplates.DomainEvents.RegisterHandler<Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent>(_ => View.Presenter.SetModifiedProject());
				View.Project = project;
				ConfigApplication.Instance.AddRecentFile(View as Form1, fileProject);
				View.UpdateTitleForm();
				View.Presenter.UpdateTitleDocument(document);
				// The paste service gets variable validators for the document's device description
				// and adapters bound to the main presenter.
				document.ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForDocument(document.DeviceDescription, View.Presenter), VariableToProjectAdapter.GetVariableAdaptersForDocument(View.Presenter), _importComponentToProject, _truncateNameToMaxLengthService));
				return document;
			}
			catch (Exception ex)
			{
				// Flattening and taking the base exception exposes a single wrapped cause. For
				// example, an AggregateException holding one AggregateException that holds a
				// SerializationException yields the SerializationException. When there are several
				// inner exceptions, the aggregate itself is kept.
				Exception error = ex is AggregateException aggregate ? aggregate.Flatten().GetBaseException() : ex;
				// A project whose opening the user cancelled is no error.
				if (error is OperationCanceledException)
				{
					return null;
				}
				// Every failure except cancellation is sent to analytics as the type name and
				// stack trace only, without the message.
				AnalyticsFacade.Instance.SendExceptionInfo(new Exception($"{error.GetType()}{Environment.NewLine}{error.StackTrace}"));
				// For these three types the user sees only the exception message; any other error
				// is formatted whole, which includes its type and stack trace.
				if (error is NotSupportedException || error is SerializationException || error is ApplicationException)
				{
					ShowErrorMessage(string.Format(ProgramRelayFBD.Properties.Resources.String27, fileProject, error.Message));
				}
				else
				{
					ShowErrorMessage(string.Format(ProgramRelayFBD.Properties.Resources.String27, fileProject, error));
				}
				return null;
			}
			finally
			{
				// The restart is started but not awaited, so OpenFileProjectAsync returns without
				// waiting for discovery to begin.
				_ = View.Presenter.BeginDiscoveringDevices(null);
			}
		}

		private void ShowErrorMessage(string message)
		{
			// The hello window is paused while the modal message box is shown and resumed after it
			// is closed.
			View.PauseHelloWindow();
			MessageBoxEx.Show(View.Window, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			View.ResumeHelloWindow();
		}

		/// <summary>
		/// Creates the directory if needed and copies the source under its own file name. The copy
		/// is skipped only when a backup exists with exactly the same UTC last-write time as the
		/// source; an older or newer backup is overwritten.
		/// </summary>
		private static void SaveProjectAsBackup(string fileSource, string directory)
		{
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			string backupFilePath = Path.Combine(directory, Path.GetFileName(fileSource));
			if (!File.Exists(backupFilePath) || File.GetLastWriteTimeUtc(backupFilePath).CompareTo(File.GetLastWriteTimeUtc(fileSource)) != 0)
			{
				File.Copy(fileSource, backupFilePath, true);
			}
		}

		/// <summary>
		/// Any part of the version counts for the newer-than check. Project 2.4.3 with application
		/// 2.4.0 throws, 2.4.0 with 2.4.7 returns true, and 2.3.9 with 2.4.0 returns false.
		/// </summary>
		internal static bool AreApplicationVersionsEquals(Version applicationVersionFromProject, Version applicationVersion)
		{
			if (applicationVersionFromProject > applicationVersion)
			{
				throw new NotSupportedException(string.Format(ProgramRelayFBD.Properties.Resources.String221, applicationVersionFromProject));
			}
			return IsMajorMinorEquals(applicationVersionFromProject, applicationVersion);
		}

		/// <summary>
		/// Only the major and minor numbers are compared; build and revision are ignored.
		/// </summary>
		private static bool IsMajorMinorEquals(Version version, Version applicationVersion)
		{
			if (version.Major == applicationVersion.Major)
			{
				return version.Minor == applicationVersion.Minor;
			}
			return false;
		}

		/// <summary>
		/// Opens the macro of the project on a tab of its own. A macro with a password opens only
		/// after the password is given.
		/// </summary>
		internal async Task<NUIDocument> OpenMacroAsync(Guid macroUniqueId, IUpdateUserProgramService updateService)
		{
			Macro macro = await _deserializedElementService.CreateMacroInstanceWithChildren(macroUniqueId);
			macro.ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForMacro(macro.DeviceDescription), VariableToProjectAdapter.GetVariableAdaptersForMacro(), _importComponentToProject, _truncateNameToMaxLengthService));
			// An empty or null password skips the check. The dialog returns false for a wrong
			// password, which throws InvalidOperationException, null for a cancel, which throws
			// OperationCanceledException, and true to continue.
			if (!string.IsNullOrEmpty(macro.Password))
			{
				bool? passwordVerified = ChangeValueForm.ShowVerifyPassword(View.Window, macro.Password);
				if (passwordVerified == false)
				{
					throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String358);
				}
				if (!passwordVerified.HasValue)
				{
					throw new OperationCanceledException();
				}
			}
			NUIDocument nuiDocument = View.Presenter.AddTabOfMacroDocument(macro, macro.Title, false);
			// Restyling, deselecting and filling identificators happen while the view is detached
			// from the macro's modified event; it is attached again afterwards.
			View.DetachFromModifiedEvent(macro);
			foreach (Element item in macro.ActiveLayer.Children(Element.FilterOfElement))
			{
				item.ChangeStyleSheet(item.GetStyleName());
				item.Deselect(false);
			}
			// The keys of ListTypesWithIdentificator are copied into an array before being passed
			// to FillingIdentificators.
			string[] types = new string[macro.ListTypesWithIdentificator.Keys.Count];
			macro.ListTypesWithIdentificator.Keys.CopyTo(types, 0);
			macro.FillingIdentificators(types);
			View.AttachToModifiedEvent(macro);
			// A macro without a HistoryManager fails here, after its tab has already been added.
			HistoryManager historyManager = (HistoryManager)macro.GetServiceOfType(typeof(HistoryManager));
			if (historyManager == null)
			{
				throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
			}
			// Resetting history and clearing IsModified make the freshly loaded macro start with
			// no undo steps and no unsaved state, and the title is refreshed to match.
			historyManager.Reset();
			macro.IsModified = false;
			View.Presenter.UpdateTitleDocument(macro);
			macro.SetUpdateProgramService(new DefaultUpdateProgramService(updateService));
			return nuiDocument;
		}

		/// <summary>
		/// Returns a completed task when there is no view or the document is unmodified or not
		/// serializable. A running simulator throws synchronously instead of through the task.
		/// Otherwise the document is saved.
		/// </summary>
		internal Task CheckIsModifiedAndSave(bool canceled, IDocumentContainer view)
		{
			if (view == null)
			{
				return Jalmenex.General.TaskExtensions.GetCompletedTask<bool>(true);
			}
			IDocument document = view.Document;
			if (!document.IsModified || !CanSerialize(document))
			{
				return Jalmenex.General.TaskExtensions.GetCompletedTask<bool>(true);
			}
			IDrawingView drawingView = view as IDrawingView;
			if (drawingView != null && drawingView.IsEnabledSimulator)
			{
				throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String201);
			}
			return SaveDocumentAsync(document);
		}

		internal bool CanSerialize(IDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			// True for project document types and for macros; any other document is not
			// serialized.
			if (!(ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()) || document is Macro))
			{
				return false;
			}
			return true;
		}

		public async Task SaveDocumentAsync(IDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			// The two checks are independent ifs; a project is saved as new when it is a new
			// document, and a document matching neither check is not saved.
			if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()))
			{
				DrawingDocument drawingDocument = (DrawingDocument)document;
				await SaveProjectAsync(drawingDocument, drawingDocument.IsNewDocument);
			}
			if (document is Macro macro)
			{
				await SaveMacroAsync(macro);
			}
		}

		/// <summary>
		/// The other modified documents are saved first, then the project goes to its file through
		/// the save chain: a new project or "save as" asks for the file.
		/// </summary>
		public async Task SaveProjectAsync(DrawingDocument project, bool saveAs)
		{
			// The view must hold an OpenedOrCreatedProject; anything else throws before saving.
			if (!(View.Project is OpenedOrCreatedProject openedProject))
			{
				throw new InvalidOperationException();
			}
			// Nothing happens for a plain save of an unmodified project that already has a file
			// name.
			if (!saveAs && !project.IsModified && !string.IsNullOrEmpty(openedProject.FileName))
			{
				return;
			}

			// Other modified macros are saved before the project itself.
			await SaveAllDocumentsButProject(_errorStreamOut).WithAggregatedExceptions();
			// A new-project command is used for save-as, a new document or a missing file name;
			// otherwise the format is taken from the existing file name.
			SaveProjectCommand command = saveAs || project.IsNewDocument || string.IsNullOrEmpty(openedProject.FileName)
				? SaveProjectCommand.AsNewProject(openedProject, _errorStreamOut, this)
				: SaveProjectCommand.FromFormat(new DetermineStorageFormat().DetermineByProjectFileName(openedProject.FileName), openedProject, _errorStreamOut, this);

			using (new WaitCursor(View.Window))
			{
				// The save runs under a wait cursor with the project's view selection suspended
				// around the processor call.
				await _suspendViewSelectionService.SuspendAndResume(project, () => _saveProjectCommandProcessor.Handle(command)).WithAggregatedExceptions();
			}
			// View.Project is read again after the save, so a file name chosen during the save
			// reaches the recent-files list.
			if (View.Project is OpenedOrCreatedProject savedProject && !string.IsNullOrEmpty(savedProject.FileName))
			{
				ConfigApplication.Instance.AddRecentFile(View as Form1, savedProject.FileName);
			}
			View.Presenter.UpdateTitleDocument(project);
			View.UpdateTitleForm();
		}

		/// <summary>
		/// The stored macro joins the macros of the library.
		/// </summary>
		public async Task SaveMacroAsync(Macro macro)
		{
			// The handler that adds the stored template to the library is registered only for the
			// duration of this save.
			using (DomainTemplates.DomainEvents.RegisterAsyncHandler<DomainLayer.Macroes.MacroTemplateStoredEvent>(new MacroTemplateStoredEventHandler(View.LibraryPresenter, _drawingDocumentRepo).Handle))
			{
				await _saveMacroService.Save(macro, View, _errorStreamOut ?? new InfrastructureLayer.DefaultErrorStreamOut(View.Window));
			}
		}

		private IEnumerable<IDocument> GetModifiedDocumentsButProject()
		{
			// Open documents are taken in reverse order, expanded to every view of each panel, and
			// deduplicated so a document shown in several views is saved once. Project types are
			// excluded, so only modified macros remain.
			return Enumerable.Reverse(View.GetAllOpenDocuments())
				.Select((NUIDocument item) => item.Client)
				.OfType<IViewPanel>()
				.SelectMany((IViewPanel item) => item.GetAllViews())
				.Select((IDocumentContainer item) => item.Document)
				.Distinct()
				.Where((IDocument item) => CanSerialize(item) && item.IsModified && !ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetType()));
		}

		/// <summary>
		/// Saves every modified macro that is open; a macro that fails is reported to the message
		/// stream and the others are saved all the same.
		/// </summary>
		internal async Task SaveAllDocumentsButProject(IMessageStreamOut messageStreamOut)
		{
			// The list is built once, before saving, so IsModified changes made by the saves do
			// not alter which documents are visited.
			List<IDocument> documents = GetModifiedDocumentsButProject().ToList();
			try
			{
				// Macros are saved one after another; an exception thrown out of Save ends the
				// loop, and the finally block still runs.
				foreach (Macro macro in documents.OfType<Macro>())
				{
					await _saveMacroService.Save(macro, View, messageStreamOut);
				}
			}
			finally
			{
				// The user program is updated whenever the list held a macro, even if a save
				// failed.
				if (documents.Any(item => item is Macro))
				{
					View.Presenter.UpdateUserProgram();
				}
			}
		}

		/// <summary>
		/// Exports the macro or the ST function or function block of the document to a file that
		/// the user chooses; other documents are not exported.
		/// </summary>
		internal Task ExportToFileAsync(IDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException(nameof(document));
			}
			// The runtime type of the document chooses the export: a macro goes to a file picked
			// in the save dialog, and an ST document is exported by its code element id.
			switch (document)
			{
				case Macro macro:
					string fileName = ShowSaveFileDialog(ProgramRelayFBD.Properties.Resources.String18, ProgramRelayFBD.Properties.Resources.FileDialog_ProgramFiles + " (*.tple)|*.tple");
					// The macro template processor serializes the macro with a screenshot,
					// computes its minimum required version and stores it through the repository.
					return _exportToFileService.ExportMacro(macro, fileName, new SerializeMacroTemplateProcessor((InfrastructureLayer.Adapters.DrawingDocumentRepository)_drawingDocumentRepo, _generateElementScreenshot,
						new GetMinRequiredVersionService(), new StoreMacroToRepositoryProcessor(_drawingDocumentRepo)));
				case InfrastructureLayer.Adapters.ST.Document stDocument:
					return _exportToFileService.ExportStProgramElement(stDocument.CodeElementId, CreateExportStProgramElementProcessor());
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Functions are exported by the first processor, function blocks by the one after it.
		/// </summary>
		private IExportToFileProcessor<ExportStProgramElementCommand> CreateExportStProgramElementProcessor()
		{
			// One element serializer is shared by both chains. The function export service
			// receives the function-block export service as its last argument, and each chain gets
			// its own minimum-version and in/out metadata services.
			var programElementSerializer = new StProgramElementSerializer();
			var exportFunctionBlock = new ExportFunctionBlockToFileService(_functionBlockRepository, _stContextProcessor,
				new SerializeFunctionBlockProcessor((IFunctionBlockSerializer)_functionBlockRepository, (IFunctionBlockMetaDataSerializer)_functionBlockMetaDataRepository, programElementSerializer, (IFunctionSerializer)_functionRepository),
				_generateElementScreenshot, this, _functionRepository, _dateTimeProvider, _functionBlockMetaDataRepository,
				new GetStFunctionBlockMinRequiredVersionService(_versionPolicyRulesFactory.CreateForStFunctionBlock(), _functionBlockRepository),
				new GenerateStFunctionBlockInOutsMetaDataService(_functionBlockRepository, _functionBlockMetaDataRepository));
			return new ExportFunctionToFileService(_functionRepository, _generateElementScreenshot,
				new SerializeFunctionProcessor((IFunctionSerializer)_functionRepository, (IFunctionMetaDataSerializer)_functionMetaDataRepository, programElementSerializer),
				_stContextProcessor, this, _dateTimeProvider, _functionMetaDataRepository,
				new GetStFunctionMinRequiredVersionService(_versionPolicyRulesFactory.CreateForStFunction(), _functionRepository),
				new GenerateStFunctionInOutsMetaDataService(_functionRepository, _functionMetaDataRepository),
				exportFunctionBlock);
		}
	}
}
