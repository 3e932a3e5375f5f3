/*
 * Opens a project file saved in the Nevron binary persistency format and turns it into a drawing
 * document, and saves the project and its macros back to such files. Opening closes every open
 * document, loads the file, and backs up a project whose stored application version differs. It
 * then builds the document section by section under a progress dialog, runs the queued
 * deserialization commands, initializes each element of the active layer, and resets the undo
 * history so the project starts unmodified. The enumerator methods run under AsyncEnumerator: each
 * one yields after an awaited task and then calls GetTaskResult so that a failure of that task is
 * rethrown at that point. Saving first saves each modified non-project document and then writes
 * the project's sections. Saving a macro also reloads every element instance that uses it.
 */
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Serialization;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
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
using ProgramRelayFBD.Serialization;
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
using Wintellect.Threading.AsyncProgModel;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	/// Opens the project from a file of the Nevron persistency format, section by section, and
	/// saves the project and its macros back to such a file.
	/// </summary>
	public sealed partial class SerializationPresenter
	{
		/// <summary>
		/// Source of the templates that PackMacroTemplateToPersistentSections packs into "Macroes"
		/// sections.
		/// </summary>
		private readonly IMacroTemplateRepository _macroTemplateRepository;

		/// <summary>
		/// Passed to SectionLoader when the project is split into sections for saving.
		/// </summary>
		private readonly IDeviceAdjustmentOptionsRepository _deviceAdjustmentOptionsRepo;

		/// <summary>
		/// Applied to the variable manager of a loaded project once its elements are initialized.
		/// </summary>
		private readonly RemoveSameServiceVariables _removeSameServiceVariables;

		/// <summary>
		/// Only the element service is checked for null; the two repositories are stored as given.
		/// </summary>
		internal SerializationPresenter(ISerializationView view, IInitializeElementService deserializedElementService, IMacroTemplateRepository macroTemplateRepository, IDeviceAdjustmentOptionsRepository deviceAdjustmentOptionsRepo) : base(view)
		{
			if (deserializedElementService == null)
			{
				throw new ArgumentNullException("deserializedElementService");
			}
			_deserializedElementService = deserializedElementService;
			_macroTemplateRepository = macroTemplateRepository;
			_deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
			_deserializationCommands = new List<ICommand>();
			// OpenDocumentAsync closes all documents first, so this clearing keeps the commands
			// queued for one project from running again when the next project is opened.
			base.View.ClosedAllDocuments += delegate(object a, EventArgs b)
			{
				_deserializationCommands.Clear();
			};
			_removeSameServiceVariables = new RemoveSameServiceVariables();
		}

		/// <summary>
		/// Ends device discovery, runs OpenDocumentAsync as a task, and then registers the result
		/// as the view's project and as a recent file and adds a paste service to it. Any exception
		/// is sent to analytics and shown to the user, and null is returned instead of being
		/// thrown.
		/// </summary>
		internal async Task<IDocument> OpenFileProjectAsync(string fileProject, IMessageStreamOut errorStreamOut, ImportComponentToProjectService importComponentToProjectService)
		{
			try
			{
				await View.Presenter.EndDiscoveringDevices();
				// The enumerator is wrapped into a Task<IDocument> whose result is the value
				// OpenDocumentAsync stores in ae.Result. The cast gives null for a document of any
				// other type.
				DrawingDocument document = await AsyncEnumeratorExtensions.FromAsyncEnumerator<IDocument>(Task<IDocument>.Factory, (AsyncEnumerator<IDocument> ae) => OpenDocumentAsync(ae, fileProject, errorStreamOut)) as DrawingDocument;
				View.Project = OpenedOrCreatedProject.FromFileName(fileProject, document);
				ConfigApplication.Instance.AddRecentFile(View as Form1, fileProject);
				View.UpdateTitleForm();
				View.Presenter.UpdateTitleDocument(document);
				((NDocument)document).ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForDocument(document.DeviceDescription, View.Presenter), VariableToProjectAdapter.GetVariableAdaptersForDocument(View.Presenter), importComponentToProjectService));
				return document;
			}
			catch (Exception ex)
			{
				// Only the exception type and stack trace are sent, not the message.
				AnalyticsFacade.Instance.SendExceptionInfo(new Exception($"{ex.GetType()}{Environment.NewLine}{ex.StackTrace}"));
				// For these three types only the message goes into the text; any other exception,
				// OperationCanceledException included, is formatted whole, with its stack trace.
				if (ex is NotSupportedException || ex is SerializationException || ex is ApplicationException)
				{
					ShowErrorMessage(string.Format(ProgramRelayFBD.Properties.Resources.String27, fileProject, ex.Message));
				}
				else
				{
					ShowErrorMessage(string.Format(ProgramRelayFBD.Properties.Resources.String27, fileProject, ex));
				}
				return null;
			}
		}

		/// <summary>
		/// For each element, this reports progress one step higher and starts the element's
		/// initialization tasks. After those tasks finish, it applies the style, refreshes the
		/// element and corrects its ports. Because OpenDocumentAsync reports 0 first, three
		/// elements move the progress to 1, 2 and 3.
		/// </summary>
		private IEnumerator<int> InitializeElements(AsyncEnumerator ae, IEnumerable<Element> elements, IProgressHost<int> progressHost)
		{
			TaskFactory tf = new TaskFactory(TaskScheduler.Default);
			VariableLinePortCorrector portLineCorrector = VariableLinePortCorrector.Instance;
			foreach (Element element in elements)
			{
				((IProgress<int>)progressHost).Report(progressHost.Value + 1);
				// The service may return no tasks; the element is then styled at once, without a
				// yield.
				Task[] initialiaztionTasks = _deserializedElementService.InitializeDeserializedElement(element).ToArray();
				if (initialiaztionTasks.Length != 0)
				{
					// The yield returns control to AsyncEnumerator until every task of this
					// element has ended.
					yield return AsyncEnumeratorExtensions.WithAwaiter(Jalmenex.General.TaskExtensions.WhenAll(tf, initialiaztionTasks), ae);
					try
					{
						AsyncEnumeratorExtensions.GetTaskResult(ae);
					}
					catch (AggregateException aggregateException)
					{
						// Handle treats a ChildPropertyMacroException as handled. If any other
						// exception is inside, Handle throws a new AggregateException with those
						// exceptions, which ends the loop and faults the initialization task.
						aggregateException.Flatten().Handle(delegate(Exception item)
						{
							return item is ChildPropertyMacroException;
						});
					}
				}
				// These steps run only after the element's tasks have finished, or have failed
				// with nothing but macro child-property errors.
				element.ChangeStyleSheet(element.GetStyleName());
				element.SmartRefresh();
				portLineCorrector.Correct(element);
			}
		}

		/// <summary>
		/// Opening is cancelled with OperationCanceledException when CloseAllDocuments returns
		/// false.
		/// </summary>
		private IEnumerator<int> OpenDocumentAsync(AsyncEnumerator<IDocument> ae, string fileDocument, IMessageStreamOut errorStreamOut)
		{
			yield return AsyncEnumeratorExtensions.WithAwaiter(View.CloseAllDocuments(), ae);
			if (!AsyncEnumeratorExtensions.GetTaskResult<bool>(ae))
			{
				throw new OperationCanceledException();
			}
			FormPresenter mainPresenter = View.Presenter;
			ProgressViewModel progressViewModel = new ProgressViewModel();
			ProgressForm dlg = new ProgressForm(progressViewModel)
			{
				Text = ProgramRelayFBD.Properties.Resources.String651,
				IsCancelButtonEnabled = false
			};
			// Holds the whole file as a persistent document whose sections become the project.
			PersistencyManager persistencyManager = new PersistencyManager();
			persistencyManager.PersistentDocument = new NPersistentDocument();
			DrawingDocument doc = null;
			// Warnings gathered during the load are shown together once, at the end.
			WarningCollector.Clear();
			// The main form keeps the deserializing state until the finally block restores the
			// default state.
			mainPresenter.ChangeMainFormState(DeserializingMainFormState.Instance);
			try
			{
				WaitCursor cursor = new WaitCursor(View.Window);
				try
				{
					persistencyManager.LoadFromFileWithException(fileDocument, PersistencyFormat.Binary, null, null);
					// This static value is read right after the load; when it is empty, the
					// version check and backup are skipped.
					string versionApplication = DrawingDocument.VersionApplication;
					if (!string.IsNullOrEmpty(versionApplication))
					{
						Version applicationVersionFromProject = new Version(versionApplication);
						Version executingAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
						if (!AreApplicationVersionsEquals(applicationVersionFromProject, executingAssemblyVersion))
						{
							// Project version 1.4 gives a folder named Backup_v1.4 beside the
							// project file. Only the major and minor parts are used in the name.
							string directoryForProject = Path.Combine(Path.GetDirectoryName(fileDocument), "Backup_v" + applicationVersionFromProject.Major.ToString() + "." + applicationVersionFromProject.Minor.ToString());
							// The message appears only when the stream allows prompts; the backup
							// is saved either way.
							if (errorStreamOut.IsPrompt)
							{
								MessageBoxEx.Show(View.Window, string.Format(ProgramRelayFBD.Properties.Resources.ProjectCopyWillSaveToBackup, directoryForProject), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Information);
							}
							SaveProjectAsBackup(fileDocument, directoryForProject);
						}
					}
				}
				finally
				{
					// The cursor is released before the progress dialog opens.
					cursor.Dispose();
				}
				dlg.Show(View.Window);
				// The main window stays disabled while the dialog is shown; the finally block
				// enables it again.
				View.Window.Enabled = false;
				progressViewModel.Text = ProgramRelayFBD.Properties.Resources.String643;
				// The first progress phase counts the sections; the second phase counts the
				// elements.
				progressViewModel.MaxValue = persistencyManager.PersistentDocument.Sections.Count;
				doc = (DrawingDocument)mainPresenter.LoadProjectDocument(persistencyManager.PersistentDocument.Sections, progressViewModel);
				// A null document ends the enumerator without setting ae.Result. The finally block
				// still closes the dialog and restores the window, and the warnings message is
				// skipped.
				if (doc == null)
				{
					yield break;
				}
				progressViewModel.Text = ProgramRelayFBD.Properties.Resources.String646;
				progressViewModel.Report(0);
				// Discovery must be over before the queued commands run.
				yield return AsyncEnumeratorExtensions.WithAwaiter(View.Presenter.EndDiscoveringDevices(), ae);
				AsyncEnumeratorExtensions.GetTaskResult(ae);
				// The commands run in list order, before the elements are initialized.
				_deserializationCommands.ForEach(delegate(ICommand item)
				{
					item.Execute();
				});
				List<Element> nodes = doc.ActiveLayer.Nodes.OfType<Element>().ToList();
				progressViewModel.MaxValue = nodes.Count;
				// InitializeElements runs as its own enumerator task and reports to the same
				// progress model.
				yield return AsyncEnumeratorExtensions.WithAwaiter(AsyncEnumeratorExtensions.FromAsyncEnumerator(Task.Factory, (AsyncEnumerator ae1) => InitializeElements(ae1, nodes, progressViewModel)), ae);
				AsyncEnumeratorExtensions.GetTaskResult(ae);
				VariableInfoManager variableInfoManager = doc.ManagerInfoVariables;
				_removeSameServiceVariables.RemoveFromVariableTable(variableInfoManager);
				// The window is enabled only while the tab is added and is disabled again until
				// the finally block.
				View.Window.Enabled = true;
				mainPresenter.AddTabDocument(doc, ProgramRelayFBD.Properties.Resources.TitleProject, false);
				View.Window.Enabled = false;
				// FillingIdentificators receives a copy of the key set, not the live keys.
				string[] array = new string[doc.ListTypesWithIdentificator.Keys.Count];
				doc.ListTypesWithIdentificator.Keys.CopyTo(array, 0);
				doc.FillingIdentificators(array);
				HistoryManager historyManager = (HistoryManager)((NDocument)doc).GetServiceOfType(typeof(HistoryManager));
				// Without a HistoryManager the history of the loaded document cannot be reset, so
				// opening fails.
				if (historyManager == null)
				{
					throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
				}
				// The history reset, together with IsModified set to false, makes the freshly
				// loaded project start with an empty undo list and no unsaved changes.
				historyManager.Reset();
				((NDocument)doc).SmartRefreshAllViews();
				((NDocument)doc).IsModified = false;
				// Discovery is restarted only when the load gets this far.
				View.Presenter.BeginDiscoveringDevices(null);
				ae.Result = doc;
			}
			finally
			{
				// This block runs on success, on an exception and after the yield break.
				View.Window.Enabled = true;
				dlg.Close();
				dlg.Dispose();
				mainPresenter.ChangeMainFormState(DefaultMainFormState.Instance);
				if (doc != null)
				{
					// Any document that was loaded gets the update service, even when a later step
					// threw.
					doc.SetUpdateProgramService(new DefaultUpdateProgramService(View as IUpdateUserProgramService));
				}
			}
			// This code is after the finally block, so the warnings appear only when the
			// enumerator finishes normally.
			string messageAboutWarnings = WarningCollector.Get("<br/>");
			if (!string.IsNullOrEmpty(messageAboutWarnings))
			{
				// The hello window is paused while the box is shown.
				View.PauseHelloWindow();
				MessageBoxEx.Show(View.Window, string.Format(ProgramRelayFBD.Properties.Resources.String513, messageAboutWarnings), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
				View.ResumeHelloWindow();
			}
		}

		/// <summary>
		/// A null template throws before any task exists. After that, every failure, including a
		/// wrong or cancelled password, faults the returned task.
		/// </summary>
		internal Task<NUIDocument> OpenMacroAsync(Stream template, IUpdateUserProgramService updateService, IImportMacroToProjectService importService)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			// The continuation runs on the caller's synchronization context, so the password
			// dialog and the new tab are created on that thread.
			return _deserializedElementService.CreateMacroInstanceWithChildren(template, null).ContinueWith<NUIDocument>(delegate(Task<Macro> t)
			{
				Macro result = t.Result;
				((NDocument)result).ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForMacro(result.DeviceDescription), VariableToProjectAdapter.GetVariableAdaptersForMacro(), importService));
				if (!string.IsNullOrEmpty(result.Password))
				{
					// True continues, false means a wrong password, and null means the dialog was
					// cancelled.
					bool? flag = ChangeValueForm.ShowVerifyPassword(Program.MainForm, result.Password);
					if (flag == false)
					{
						throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String358);
					}
					if (!flag.HasValue)
					{
						throw new OperationCanceledException();
					}
				}
				NUIDocument result2 = View.Presenter.AddTabDocument(result, result.Title, false);
				// While the document is detached, the corrections, styling and deselection below
				// are not passed through the view's modified handling.
				View.DetachFromModifiedEvent(result);
				foreach (Element item in result.ActiveLayer.Children(Element.FilterOfElement))
				{
					VariableLinePortCorrector.Instance.Correct(item);
					item.ChangeStyleSheet(item.GetStyleName());
					item.Deselect(false);
				}
				string[] array = new string[result.ListTypesWithIdentificator.Keys.Count];
				result.ListTypesWithIdentificator.Keys.CopyTo(array, 0);
				result.FillingIdentificators(array);
				View.AttachToModifiedEvent(result);
				HistoryManager historyManager = (HistoryManager)((NDocument)result).GetServiceOfType(typeof(HistoryManager));
				if (historyManager == null)
				{
					throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
				}
				// The history reset, together with IsModified set to false, gives the opened macro
				// an empty undo list and no unsaved changes.
				historyManager.Reset();
				((NDocument)result).IsModified = false;
				View.Presenter.UpdateTitleDocument(result);
				result.SetUpdateProgramService(new DefaultUpdateProgramService(updateService));
				return result2;
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// This method clears the selection of every view of the document and returns each view
		/// with the nodes it had selected, so that ResumeDocumentSelections can select them again.
		/// A null document gives an empty result.
		/// </summary>
		private static IEnumerable<KeyValuePair<NView, NNodeList>> SuspendDocumentSelections(NDocument document)
		{
			if (document == null)
			{
				return Enumerable.Empty<KeyValuePair<NView, NNodeList>>();
			}
			// ToDictionary runs at once, so the selections are cleared during this call and not
			// when the result is enumerated.
			return document.Views.OfType<NView>().ToDictionary((NView key) => key, delegate(NView element)
			{
				NNodeList nodes = element.Selection.Nodes;
				element.Selection.DeselectAll();
				return nodes;
			});
		}

		private static void ResumeDocumentSelections(IEnumerable<KeyValuePair<NView, NNodeList>> sectionPairs)
		{
			foreach (KeyValuePair<NView, NNodeList> selectionPair in sectionPairs)
			{
				// SingleSelect makes the saved nodes the view's whole selection again.
				selectionPair.Key.Selection.SingleSelect(selectionPair.Value);
			}
		}

		private static SaveFileDialog CreateSaveFileDialogForProject()
		{
			return new SaveFileDialog
			{
				Filter = ProgramRelayFBD.Properties.Resources.String14 + " (*.owl)|*.owl",
				Title = ProgramRelayFBD.Properties.Resources.String29,
				FilterIndex = 1
			};
		}

		/// <summary>
		/// Sets ae.Result to true when the file was written. It sets false when Save As is
		/// cancelled or a plain save finds the project unmodified. Save As writes even an
		/// unmodified project.
		/// </summary>
		private IEnumerator<int> SerializeProjectAsync(AsyncEnumerator<bool> ae, DrawingDocument drawingDocument, bool saveAs)
		{
			if (!(View.Project is OpenedOrCreatedProject))
			{
				throw new InvalidOperationException();
			}
			OpenedOrCreatedProject savedFileName = (OpenedOrCreatedProject)View.Project;
			if (saveAs)
			{
				SaveFileDialog dialog = CreateSaveFileDialogForProject();
				if (dialog.ShowDialog(View.Window) == DialogResult.Cancel)
				{
					ae.Result = false;
					yield break;
				}
				// The new project value replaces View.Project only after the file is written, so a
				// failed save keeps the old project value.
				savedFileName = OpenedOrCreatedProject.FromFileName(dialog.FileName, drawingDocument);
				ConfigApplication.Instance.AddRecentFile(Program.MainForm, dialog.FileName);
			}
			else if (!((NDocument)drawingDocument).IsModified)
			{
				ae.Result = false;
				yield break;
			}

			WaitCursor cursor = new WaitCursor(View.Window);
			try
			{
				// This method calls async method, which awaits.
				// Hence, it's required to call 'GetTaskResult'.
				yield return AsyncEnumeratorExtensions.WithAwaiter(AsyncEnumeratorExtensions.FromAsyncEnumerator(Task.Factory, SaveAllDocumentsButProject), ae);
				AsyncEnumeratorExtensions.GetTaskResult(ae);
				SectionLoader converter = new SectionLoader((IFormView)View, _deviceAdjustmentOptionsRepo);
				// The project is written as binary sections; a failed write throws from
				// SaveSectionsToFile.
				SaveSectionsToFile(converter.GetSectionsFromDocument(drawingDocument), savedFileName.FileName, PersistencyFormat.Binary, null);
				View.Project = savedFileName;
				((NDocument)drawingDocument).IsModified = false;
			}
			finally
			{
				cursor.Dispose();
			}
			// This is reached only when the write threw nothing.
			ae.Result = true;
		}

		/// <summary>
		/// The Select with ToList starts every save task at once, and the tasks are then awaited
		/// one by one. The first failure is rethrown and ends the waiting.
		/// </summary>
		internal IEnumerator<int> SaveAllDocumentsButProject(AsyncEnumerator ae)
		{
			List<(Task Task, IDocument Document)> values = (from item in GetModifiedDocumentsButProject()
				select (SaveDocumentAsync(item), item)).ToList();
			try
			{
				foreach (var (task, _) in values)
				{
					yield return AsyncEnumeratorExtensions.WithAwaiter(task, ae);
					AsyncEnumeratorExtensions.GetTaskResult(ae);
				}
			}
			finally
			{
				// IsCompleted is true also for a faulted task, so the program and macros tab are
				// refreshed once any macro's save has ended, even with an error.
				if (values.Where(((Task Task, IDocument Document) item) => item.Document is Macro).Any(((Task Task, IDocument Document) item) => item.Task.IsCompleted))
				{
					View.Presenter.UpdateUserProgram();
					View.LibraryPresenter.UpdateMacrosTab();
				}
			}
		}

		/// <summary>
		/// Gives one "Macroes" section per template id. Templates are read only when the result is
		/// enumerated.
		/// </summary>
		public IEnumerable<NPersistentSection> PackMacroTemplateToPersistentSections()
		{
			return from macroId in _macroTemplateRepository.GetAllTemplatesIds()
				select new NPersistentSection("Macroes", _macroTemplateRepository.GetTemplate(macroId));
		}

		/// <summary>
		/// Builds a fresh macro instance from the saved stream and swaps it into the element.
		/// </summary>
		private IEnumerator<int> LoadAndReplaceMacroDocumentAsync(AsyncEnumerator ae, ElementMacro elementMacro, Stream stream)
		{
			yield return AsyncEnumeratorExtensions.WithAwaiter(_deserializedElementService.CreateMacroInstanceWithChildren(stream, elementMacro), ae);
			Macro macroDocumentForSerializing = AsyncEnumeratorExtensions.GetTaskResult<Macro>(ae);
			elementMacro.ReplaceMacroDocument(macroDocumentForSerializing);
		}

		/// <summary>
		/// An unmodified macro gets an already completed task and nothing is written. The title
		/// update runs on the caller's context and only when the save succeeds. The returned task
		/// is the save itself, not that update.
		/// </summary>
		private Task SerializeMacro(NDrawingDocument document)
		{
			Macro macro = (Macro)document;
			if (!((NDocument)macro).IsModified)
			{
				return Jalmenex.General.TaskExtensions.GetCompletedTask<bool>(new TaskCompletionSource<bool>(), false);
			}
			TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
			Task task = AsyncEnumeratorExtensions.FromAsyncEnumerator(Task.Factory, (AsyncEnumerator ae) => SerializeMacroAsync(ae, macro));
			task.ContinueWith(delegate(Task t)
			{
				View.Presenter.UpdateTitleDocument(macro);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler);
			return task;
		}

		/// <summary>
		/// Writes the macro into a template stream and then reloads, from that stream, every
		/// element instance of it found in the project and the open macros, nested ones included.
		/// It then refreshes property values and stores the template in the library.
		/// </summary>
		private IEnumerator<int> SerializeMacroAsync(AsyncEnumerator ae, Macro doc)
		{
			using (new WaitCursor(View.Window))
			{
				TemplateStream stream = new TemplateStream(doc.IdLastUpdating);
				try
				{
					doc.SaveMacro(stream, false);
				}
				catch (SerializationException ex)
				{
					// The new exception adds the macro's name to the message and keeps the
					// original exception as the inner exception.
					throw new SerializationException(string.Format(ProgramRelayFBD.Properties.Resources.MacroNotSaved, doc.DocumentName), ex);
				}
				// The check runs after the write; if it throws, the macro stays marked modified
				// because IsModified is cleared only later.
				ExtensionMethods.CheckMacroRecursion(doc);
				List<Macro> macros = View.Presenter.FindAmongOpenedDocuments((IDocument docum) => docum is Macro).OfType<Macro>().ToList();
				DrawingDocument projectDoc = View.GetProjectDocument();
				// Instances are matched when their UniqueIdMacro equals the document's id and
				// their MacroDocument is a Macro.
				List<ElementMacro> afterSaveElements = ((IEnumerable<NDiagramElement>)projectDoc.ActiveLayer.Nodes)
					.Concat(macros.SelectMany((Macro m) => (IEnumerable<NDiagramElement>)m.ActiveLayer.Nodes))
					.OfType<ElementMacro>()
					.SelectMany((ElementMacro item) => Enumerable.Repeat(item, 1).Concat(item.GetChildElementMacros()))
					.Where((ElementMacro item) => Equals(item.UniqueIdMacro, ((NDocument)doc).UniqueId) && item.MacroDocument is Macro)
					.ToList();
				// One loading task is created per matching instance, and all of them are awaited
				// together.
				List<Task> loadingTasks = afterSaveElements.Select((ElementMacro item) => AsyncEnumeratorExtensions.FromAsyncEnumerator(Task.Factory, (AsyncEnumerator ae1) => LoadAndReplaceMacroDocumentAsync(ae1, item, stream))).ToList();
				if (loadingTasks.Count > 0)
				{
					yield return AsyncEnumeratorExtensions.WithAwaiter(Jalmenex.General.TaskExtensions.WhenAll(Task.Factory, loadingTasks.ToArray()), ae);
					AsyncEnumeratorExtensions.GetTaskResult(ae);
				}
				// The last parent toward the root is the top ancestor, and an element without
				// parents stands for itself. Distinct means two changed instances under one top
				// macro initialize that macro once.
				foreach (ElementMacro element in afterSaveElements.Select((ElementMacro item) => item.GetParentElementsToRoot().LastOrDefault() ?? item).Distinct())
				{
					element.InitializePropertyItemValues();
				}
				((NDocument)projectDoc).IsModified = true;
				((NDocument)doc).IsModified = false;
				// The project is marked modified because its instances changed; the template is
				// stored under the macro's id, overwriting the old one.
				View.LibraryPresenter.AddMacroTemplateWithOverwriting(((NDocument)doc).UniqueId, stream);
			}
		}

		/// <summary>
		/// Copies the sections into a new persistent document in the given order, then writes it.
		/// If SaveToFile returns false, InvalidOperationException is thrown.
		/// </summary>
		private static void SaveSectionsToFile(IEnumerable<NPersistentSection> sections, string filePath, PersistencyFormat format, INSerializationFilter filter)
		{
			NPersistentDocument persistentDocument = new NPersistentDocument();
			foreach (NPersistentSection section in sections)
			{
				persistentDocument.Sections.Add(section);
			}
			PersistencyManager val = new PersistencyManager();
			val.PersistentDocument = persistentDocument;
			if (!val.SaveToFile(filePath, format, filter))
			{
				throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String30);
			}
		}
	}
}
