/*
 * Opens a relay project file and macro documents into the editor tabs, and saves them back.
 * OpenFileProjectAsync drives OpenDocumentAsync as an AsyncEnumerator iterator, and a continuation
 * on the UI thread records the file and updates the titles. The iterator closes all tabs, reads
 * the binary file, checks the application version (backing up older projects), loads the document
 * with a progress form and initializes every element. On save, SaveDocument splits by exact
 * runtime type: DrawingDocument goes to SaveProject, which first saves the other modified
 * documents and then writes the project sections; Macro goes to SerializeMacro, which reloads
 * every macro element that uses that macro. Both save paths clear view selections first and
 * restore them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Wintellect.Threading.AsyncProgModel;
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Serialization;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling.Device;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Drawing;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay.PR100.Program.Compiler.Targets;
using Jalmenex.ProgrammableRelay.SupplementaryClasses.Helpers;
using Jalmenex.TransportLevel.Protocol.MX110.Master.Device.ComponentInfo;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Serialization;
using ProgramRelayFBD.Views;
using ExtensionMethods = ProgramRelayFBD.ExtensionMethods;
using Element = ProgramRelayFBD.Macroes.Element;
using Properties = ProgramRelayFBD.Properties;
using Task = System.Threading.Tasks.Task;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Presenter over ISerializationView that holds one piece of state of its own: the
    /// device-settings command run while a project is opened.
    /// </summary>
    public sealed class SerializationPresenter : BasePresenter<ISerializationView>
    {
        /// <summary>
        /// ActionCommand.Empty is the "not set" value here. SetDeviceSettingsInitializeCommand
        /// accepts a command only while this field is Empty, and the ClosedAllDocuments handler
        /// resets it to Empty.
        /// </summary>
        ICommand<IFormView> _deviceSettingsCommand = ActionCommand<IFormView>.Empty;

        internal SerializationPresenter(ISerializationView view)
            : base(view)
        {
            // Once all documents are closed, a new command may be registered for the next project.
            view.ClosedAllDocuments += (a, b) => _deviceSettingsCommand = ActionCommand<IFormView>.Empty;
        }

        /// <summary>
        /// Precondition: call at most once per set of open documents. A second call before
        /// ClosedAllDocuments fires throws InvalidOperationException.
        /// </summary>
        internal void SetDeviceSettingsInitializeCommand(ICommand<IFormView> deviceSettingsCommand)
        {
            // With interface-typed operands, != compares references, so only the exact Empty
            // instance counts as "not set".
            if (_deviceSettingsCommand != ActionCommand<IFormView>.Empty) throw new InvalidOperationException();
            _deviceSettingsCommand = deviceSettingsCommand;
        }

        /// <summary>
        /// открывает проект по указанному пути <param name="fileProject"/> и возвращает открытый документ 
        /// </summary>
        /// <param name="fileProject">путь к owl файлу</param>
        /// <param name="errorStreamOut">поток отображения ошибок</param>
        internal Task<IDocument> OpenFileProjectAsync(string fileProject, IMessageStreamOut errorStreamOut)
        {
            // Program.MainForm is read here on the calling thread and is later used inside the UI
            // continuation.
            var mainForm = Program.MainForm;
            // Must be called on the UI thread; both continuations below are scheduled back onto
            // it.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The task completes with the value the iterator puts in ae.Result, and it faults if
            // the iterator throws.
            var asyncEvent = Task<IDocument>.Factory.FromAsyncEnumerator<IDocument>(ae => OpenDocumentAsync(ae, fileProject, typeof(DrawingDocument), errorStreamOut));
            // There are no continuation options here, so this runs on failure too. In that case
            // t.Result rethrows, the continuation faults, and FileProject, the recent-file list
            // and the titles are left unchanged.
            var continuation = asyncEvent.ContinueWith(t =>
                {
                    IDocument result = t.Result;
                    _view.FileProject = fileProject;
                    ConfigApplication.Instance.AddRecentFile(mainForm, fileProject);
                    _view.UpdateTitleForm();
                    _view.Presenter.UpdateTitleDocument(result);
                    return result;
                },
                uiScheduler);
            continuation.ContinueWith(t =>
                {
                    // Nested AggregateExceptions are flattened down to one exception so the
                    // message shows the real cause.
                    var ex = t.Exception.Flatten().GetBaseException().GetBaseInnerException();
                    // Format and version errors show only their message; for example, the
                    // NotSupportedException from AreApplicationVersionsEquals for a newer project.
                    // Any other exception is shown with its full ToString text.
                    if (ex is NotSupportedException || ex is SerializationException)
                    {
                        ShowErrorMessage(string.Format(Properties.Resources.String27, fileProject, ex.Message));
                    }
                    else
                    {
                        ShowErrorMessage(string.Format(Properties.Resources.String27, fileProject, ex.ToString()));
                    }
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                uiScheduler);
            // Callers get the success continuation, so they see the fault as well. The
            // error-message continuation is not part of the returned task.
            return continuation;
        }

        /// <summary>
        /// The hello window is paused around the modal message box and resumed right after it is
        /// closed.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            _view.PauseHelloWindow();
            MessageBoxEx.Show(_view.Window, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            _view.ResumeHelloWindow();
        }

        /// <summary>
        /// Runs inside an AsyncEnumerator and initializes elements one after another. Progress goes
        /// up by one before each element, so with MaxValue equal to the element count it reaches
        /// the maximum at the last element.
        /// </summary>
        private static IEnumerator<int> InitializeElements(AsyncEnumerator ae, IEnumerable<Element> elements, IProgressHost<int> progressHost)
        {
            var tf = new TaskFactory(TaskScheduler.Default);
            var portLineCorrector = VariableLinePortCorrector.Instance;
            foreach (var element in elements)
            {
                ((IProgress<int>)progressHost).Report(progressHost.Value + 1);
                // ToArray runs the enumeration once, so the length check and WhenAll see the same
                // task instances.
                var initTasks = element.InitializeAfterDeserializedAsync().ToArray();
                // Elements without asynchronous initialization skip the wait.
                if (initTasks.Length != 0)
                {
                    yield return tf.WhenAll(initTasks).WithAwaiter(ae);
                    try
                    {
                        // GetTaskResult rethrows any fault from WhenAll as an AggregateException.
                        ae.GetTaskResult();
                    }
                    catch (AggregateException ex)
                    {
                        // Handle swallows ChildPropertyMacroException. Any other inner exception
                        // is rethrown, which stops the loop and fails the open.
                        ex.Flatten().Handle(item => item is ChildPropertyMacroException);
                    }
                }
                // Styling, refresh and port correction still run after a swallowed
                // ChildPropertyMacroException.
                element.ChangeStyleSheet(element.GetStyleName());
                element.SmartRefresh();
                portLineCorrector.Correct(element);
            }
        }

        /// <summary>
        /// Сохранить копию проекта
        /// </summary>
        /// <param name="fileSource">файл исходный</param>
        /// <param name="directory">директория копии</param>
        private static void SaveProjectAsBackup(string fileSource, string directory)
        {
            // The backup folder is created on demand next to the project.
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            var fileBackup = Path.Combine(directory, Path.GetFileName(fileSource));
            // Copies only when no backup exists or its write time differs from the source.
            // Reopening the same unchanged older project therefore does not copy it again, while a
            // later edit to the source makes the next open overwrite the backup.
            if (!File.Exists(fileBackup) || File.GetLastWriteTimeUtc(fileBackup).CompareTo(File.GetLastWriteTimeUtc(fileSource)) != 0)
                File.Copy(fileSource, fileBackup, true);
        }

        /// <summary>
        /// Проверяет совпадает ли версия проекта с версией авд, если версия проекта позже текущей, то возбуждается исключение
        /// </summary>
        /// <param name="applicationVersionFromProject">версия авд принадлежащая документу авд</param>
        /// <param name="applicationVersion">текущая версия авд</param>
        /// <returns>Возвращает TRUE, если версия авд совпадает, в другом случае - FALSE</returns>
        internal bool AreApplicationVersionsEquals(Version applicationVersionFromProject, Version applicationVersion)
        {
            if (IsMajorMinorLate(applicationVersionFromProject, applicationVersion) || IsRevisionLate(applicationVersionFromProject, applicationVersion))
                throw new NotSupportedException(string.Format(Properties.Resources.String221, applicationVersionFromProject));
            // An older project with a different major or minor version returns false, which
            // triggers the backup in OpenDocumentAsync.
            return IsMajorMinorEquals(applicationVersionFromProject, applicationVersion);
        }

        /// <summary>
        /// True when Major is greater, or Major is equal and Minor is greater.
        /// </summary>
        private static bool IsMajorMinorLate(Version version, Version applicationVersion)
        {
            return version.Major > applicationVersion.Major
                   || (version.Major == applicationVersion.Major && version.Minor > applicationVersion.Minor);
        }

        /// <summary>
        /// Only Major and Minor count as equality; Build and Revision are ignored.
        /// </summary>
        private static bool IsMajorMinorEquals(Version version, Version applicationVersion)
        {
            return version.Major == applicationVersion.Major && version.Minor == applicationVersion.Minor;
        }

        /// <summary>
        /// A version parsed from two or three parts has Revision -1, so it can never count as
        /// revision-late.
        /// </summary>
        private static bool IsRevisionLate(Version version, Version applicationVersion)
        {
            return version.Major == applicationVersion.Major
                   && version.Minor == applicationVersion.Minor
                   && version.Revision > applicationVersion.Revision;
        }

        /// <summary>
        /// Iterator body for OpenFileProjectAsync. It puts the loaded document in ae.Result. The
        /// finally block always re-enables the window, closes the progress form and restores the
        /// default state, whether loading succeeds, throws or stops early.
        /// </summary>
        private IEnumerator<int> OpenDocumentAsync(AsyncEnumerator<IDocument> ae, string fileDocument, Type typeDocument, IMessageStreamOut errorStreamOut)
        {
            // Закрытие всех вкладок документов
            yield return _view.CloseAllDocuments().WithAwaiter(ae);
            // A false result means the tabs were not all closed, so the open is abandoned as
            // canceled.
            if (!ae.GetTaskResult<bool>())
                throw new OperationCanceledException();
            var mainPresenter = _view.Presenter;
            var progressViewModel = new ProgressViewModel();
            // The cancel button is disabled, so the progress form cannot stop loading.
            var dlg = new ProgressForm(progressViewModel) { Text = Properties.Resources.String651, IsCancelButtonEnabled = false };
            // PersistencyManager fills this NPersistentDocument with the file's sections, which
            // are later handed to LoadProjectDocumentAsync.
            var persistencyManager = new PersistencyManager
                {
                    PersistentDocument = new NPersistentDocument(),
                };
            DrawingDocument doc = null;
            // Cleared first so that the warning box at the end lists only problems from this load.
            WarningCollector.Clear();
            // Switches to the deserializing state; the finally block switches back to
            // DefaultMainFormState.
            _view.ChangeState(DeserializingMainFormState.Instance);
            try
            {
                // Чтение документа из файла
                using (new WaitCursor(_view.Window))
                {
                    // Read in binary format. An exception here leaves the iterator, and the
                    // finally block restores the window.
                    persistencyManager.LoadFromFileWithException(fileDocument, PersistencyFormat.Binary);
                    // Определить версию авд из открываемого документа
                    var strVersion = DrawingDocument.VersionApplication;
                    if (!string.IsNullOrEmpty(strVersion))
                    {
                        // new Version throws on a string it cannot parse, which fails the open.
                        var applicationVersionFromProject = new Version(strVersion);
                        // Текущая версия авд
                        var applicationVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                        // The backup folder is named after the project's major and minor version:
                        // a 2.1 project is copied into "Backup_v2.1" beside the file.
                        if (!AreApplicationVersionsEquals(applicationVersionFromProject, applicationVersion))
                        {
                            // Копия проекта
                            var directoryBackup = Path.Combine(Path.GetDirectoryName(fileDocument), String.Format("Backup_v{0}.{1}", applicationVersionFromProject.Major, applicationVersionFromProject.Minor));
                            // The notice is shown only when the error stream allows prompts; the
                            // copy is made either way.
                            if (errorStreamOut.IsPrompt)
                            {
                                MessageBoxEx.Show(_view.Window, string.Format(Properties.Resources.ProjectCopyWillSaveToBackup, directoryBackup),
                                                  Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Information);
                            }
                            // The copy is made before anything else happens to the project in this
                            // session.
                            SaveProjectAsBackup(fileDocument, directoryBackup);
                        }
                    }
                }
                // The progress form is non-modal, so the main window is disabled to block input
                // while the iterator waits.
                dlg.Show(_view.Window);
                _view.Window.Enabled = false;
                progressViewModel.Text = Properties.Resources.String643;
                // The progress range is the number of sections that LoadProjectDocumentAsync will
                // read.
                progressViewModel.MaxValue = persistencyManager.PersistentDocument.Sections.Count;
                // Загружаем документ проекта
                yield return Task<NDrawingDocument>.Factory.FromAsyncEnumerator(ae1 =>
                    mainPresenter.LoadProjectDocumentAsync(ae1, persistencyManager.PersistentDocument.Sections, progressViewModel))
                                              .WithAwaiter(ae);
                // If the result is not a DrawingDocument, the iterator ends without setting
                // ae.Result; the finally block still runs.
                doc = ae.GetTaskResult<NDrawingDocument>() as DrawingDocument;
                if (doc == null)
                    yield break;
                progressViewModel.Text = Properties.Resources.String646;
                progressViewModel.Report(0);
                // Асинхронное отключение программаторов. Важно при взаимодействии с самим устройством
                yield return _view.EndDiscoveringDevices().WithAwaiter(ae);
                ae.GetTaskResult();

                // IsModified is cleared before the tab is added. The window is re-enabled only for
                // AddTabDocument and disabled again afterwards.
                doc.IsModified = false;
                _view.Window.Enabled = true;
                // добавление на экран документа проекта
                mainPresenter.AddTabDocument(doc, Properties.Resources.TitleProject, false);
                _view.Window.Enabled = false;
                // Устанавливаем информацию о программаторах. Важно, если на модуле уже была программа.
                _deviceSettingsCommand.Execute((IFormView)_view);
                var variableDescriptors = doc.GetVariableDescriptors(null).ToList();

                // Инициализация модуля визуализации (обязательно до инициализации флок-элементов)
                _view.Presenter.VisualizationModule?.InitializeAfterDeserialized(variableDescriptors);

                // ModifiedService is required; without it the open fails with
                // InvalidOperationException.
                var modifiedService = doc.GetServiceOfType(typeof(ModifiedService));
                if (modifiedService == null)
                    throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(ModifiedService).Name));
                //Приостановка события смены состояния документа
                modifiedService.Pause();
                // The flag is saved here and restored after initialization, so the steps in
                // between do not change the final modified state.
                var currentDocModified = doc.IsModified;
                // Список блоков не флок элементов
                var nodesForContinue = doc.ActiveLayer.Nodes.OfType<Element>().ToList();
                // The progress range is reset to the element count for InitializeElements.
                progressViewModel.MaxValue = nodesForContinue.Count;
                // Elements are initialized one at a time inside a nested iterator. A fault that
                // InitializeElements does not swallow is rethrown by GetTaskResult.
                yield return Task.Factory.FromAsyncEnumerator(ae1 => InitializeElements(ae1, nodesForContinue, progressViewModel))
                                 .WithAwaiter(ae);
                ae.GetTaskResult();

                // Runs only after all elements have been initialized.
                doc.ManagerInfoVariables.RemoveSameServiceVariables();

                // Настройка идентификаторов
                var array = new string[doc.ListTypesWithIdentificator.Keys.Count];
                doc.ListTypesWithIdentificator.Keys.CopyTo(array, 0);
                doc.FillingIdentificators(array);

                // Resumed only after initialization and identifier filling are done.
                modifiedService.Resume();
                // При открытии документа - его размер должен быть 1К
                var historyManager = (HistoryManager)doc.GetServiceOfType(typeof(HistoryManager));
                if (historyManager == null)
                    throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
                // Clears the history recorded during loading.
                historyManager.Reset();
                doc.SmartRefreshAllViews();

                doc.IsModified = currentDocModified;
                // Асинхронное присоединение и поиск программаторв. Важно при взаимодействии с самим устройством
                ((IScanDevice)_view).BeginDiscoveringDevices(null);

                // Файл открылся без ошибок - результат положительный 
                ae.Result = doc;
            }
            finally
            {
                // Reached on success, on an exception and on yield break alike.
                _view.Window.Enabled = true;
                dlg.Close();
                dlg.Dispose();
                _view.ChangeState(DefaultMainFormState.Instance);
                // doc is non-null whenever loading produced a DrawingDocument, even if a later
                // step threw, so the update service and macro container are still attached.
                if (doc != null)
                {
                    // Проект всегда получает все обновления, связанные с переменными
                    doc.SetUpdateProgramService(new DefaultUpdateProgramService(_view as IUpdateUserProgramService));
                    // проект получает всегда возможность запоминания открытых документов
                    doc.MacroContainer = _view.Presenter.View;
                }
            }
            // Открытие документа прошло с ошибками. Ошибка не смертельная, но надо о ней сказать пользователю.
            var message = WarningCollector.Get("<br/>");
            if (!string.IsNullOrEmpty(message))
            {
                _view.PauseHelloWindow();
                MessageBoxEx.Show(_view.Window, string.Format(Properties.Resources.String513, message), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                _view.ResumeHelloWindow();
            }
        }

        /// <summary>
        /// Загружает и инициализирует документ макроса из потока данных, 
        /// затем документ макроса добавляется в список вкладок главного окна и исходный поток закрывается
        /// </summary>
        /// <param name="template">Открытый поток данных для чтения. После работы с ним – он закрывается.</param>
        /// <param name="updateService">Объект сервиса обновления переменных макроса</param>
        /// <returns>Асинхронная задача добавления и закрытия потока</returns>
        internal Task<NUIDocument> OpenMacroAsync(Stream template, IUpdateUserProgramService updateService)
        {
            // The macro is loaded with no owning element. The rest runs on the synchronization
            // context captured when this method is called, and a failed load rethrows through
            // t.Result.
            return Macro.LoadAndInitializeMacroAsync(template, null)
                        .ContinueWith(t =>
                            {
                                var doc = t.Result;
                                // Only password-protected macros ask for a password.
                                // ShowVerifyPassword returns false for a wrong password, which
                                // fails with InvalidOperationException, and null for cancel, which
                                // gives OperationCanceledException.
                                if (!string.IsNullOrEmpty(doc.Password))
                                {
                                    var res = ChangeValueForm.ShowVerifyPassword(Program.MainForm, doc.Password);
                                    if (res == false)
                                        throw new InvalidOperationException(Properties.Resources.String358);
                                    if (res == null)
                                        throw new OperationCanceledException();
                                }
                                // Добавляем документ
                                var nUiDocument = _view.Presenter.AddTabDocument(doc, doc.Title, false);
                                // The modified-event handler is detached while elements are
                                // corrected and identifiers filled, then reattached, and
                                // IsModified is forced to false afterwards.
                                _view.DetachFromModifiedEvent(doc);
                                // Each child that passes FilterOfElement is corrected, given its
                                // style sheet and deselected.
                                foreach (Element macroElement in doc.ActiveLayer.Children(Element.FilterOfElement))
                                {
                                    // Исправим проблемы при VariableLinePortList
                                    VariableLinePortCorrector.Instance.Correct(macroElement);
                                    // Корректировка параметров отображения макроса
                                    macroElement.ChangeStyleSheet(macroElement.GetStyleName());
                                    macroElement.Deselect(false);
                                }

                                // При открытии документа - его размер должен быть 1К и идентификаторы должны соответсвовать их типам
                                var array = new string[doc.ListTypesWithIdentificator.Keys.Count];
                                doc.ListTypesWithIdentificator.Keys.CopyTo(array, 0);
                                doc.FillingIdentificators(array);
                                _view.AttachToModifiedEvent(doc);

                                // As with projects, a missing HistoryManager is an error, and the
                                // history is reset after the corrections.
                                var historyManager = (HistoryManager)doc.GetServiceOfType(typeof(HistoryManager));
                                if (historyManager == null)
                                    throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
                                historyManager.Reset();

                                doc.IsModified = false;
                                _view.Presenter.UpdateTitleDocument(doc);

                                // Проект всегда получает все обновления, связанные с переменными
                                doc.SetUpdateProgramService(new DefaultUpdateProgramService(updateService));
                                // проект получает всегда возможность запоминания открытых документов
                                doc.MacroContainer = _view.Presenter.View;
                                return nUiDocument;
                            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Returns an already-completed task when there is no view, when the document is
        /// unmodified, or when it is not a serializable type. Modification is checked before the
        /// simulator, so an unmodified document is not blocked by a running simulator.
        /// </summary>
        internal Task CheckIsModifiedAndSave(bool canceled, IDocumentContainer view)
        {
            if (view == null)
                return Jalmenex.General.TaskExtensions.GetCompletedTask(true);
            var document = view.Document;
            if (!document.IsModified || !CanSerialize(document))
                return Jalmenex.General.TaskExtensions.GetCompletedTask(true);
            // A modified document with the simulator enabled throws synchronously instead of
            // returning a faulted task.
            if ((view as IDrawingView)?.IsEnabledSimulator == true)
                throw new InvalidOperationException(Properties.Resources.String201);
            return SaveDocument(document);
        }

        internal bool CanSerialize(IDocument document)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            // The exact type check means only the project's own DrawingDocument type qualifies;
            // other documents qualify only as Macro.
            return document.GetType() == typeof(DrawingDocument) || (document is Macro);
        }

        /// <summary>
        /// Выполнить сериализацию и сохранить документ
        /// </summary>
        /// <param name="document">Документ</param>
        internal async Task SaveDocument(IDocument document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            // Project saves choose saveAs from IsNewDocument, so a project that was never saved
            // asks for a file path.
            if (document.GetType() == typeof (DrawingDocument))
            {
                var drawingDoc = (DrawingDocument) document;
                await SaveProject(drawingDoc, drawingDoc.IsNewDocument);
            }

            var macro = document as Macro;
            if (macro != null)
            {
                // Selections are cleared for the save and restored in the finally block, even if
                // serialization fails.
                var selections = SuspendDocumentSelections(macro);
                try
                {
                    // A macro failure is shown as a message and is not rethrown, so SaveDocument
                    // completes normally. Project failures, by contrast, propagate to the caller.
                    await SerializeMacro(macro).WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    var message = ex.Flatten().GetBaseException().Message;
                    ShowErrorMessage(message);
                }
                finally
                {
                    ResumeDocumentSelections(selections);
                }
            }
        }

        /// <summary>
        /// ToDictionary runs at once, so every view is deselected before this method returns. Each
        /// view is paired with the node list it had selected, and a null document gives an empty
        /// sequence.
        /// </summary>
        private static IEnumerable<KeyValuePair<NView, NNodeList>> SuspendDocumentSelections(NDocument document)
        {
            if (document == null)
                return Enumerable.Empty<KeyValuePair<NView, NNodeList>>();
            return document.Views
                           .OfType<NView>()
                           .ToDictionary(key => key,
                               element =>
                               {
                                   var selection = element.Selection.Nodes;
                                   element.Selection.DeselectAll();
                                   return selection;
                               });
        }

        /// <summary>
        /// Re-selects each saved node list in the view it came from.
        /// </summary>
        private static void ResumeDocumentSelections(IEnumerable<KeyValuePair<NView, NNodeList>> sectionPairs)
        {
            foreach (var item in sectionPairs)
            {
                item.Key.Selection.SingleSelect(item.Value);
            }
        }

        /// <summary>
        /// The dialog offers only the .owl filter.
        /// </summary>
        private static SaveFileDialog CreateSaveFileDialogForProject()
        {
            var dialog = new SaveFileDialog
                {
                    Filter = Properties.Resources.String14 + " (*.owl)|*.owl",
                    Title = Properties.Resources.String29,
                    FilterIndex = 1
                };
            return dialog;
        }

        /// <summary>
        /// Асинхронно сериализует проект в файл <paramref name="project"/>
        /// Операция не может быть прервана посредством <see cref="CancellationToken"/>
        /// По завершению - результирующее значение асинхронной задачи содержит флаг <code>TRUE</code>, если файл сохранен, и <code>FALSE</code> - в противном случае.
        /// </summary>
        /// <param name="project">Документ для сериализации</param>
        /// <param name="saveAs">
        ///   <value>True</value> - будет предложено выбрать новый путь для сохранения проекта,
        ///   <br/><value>False</value> - документ сериализуется в тот же файл, из которого ранее был создан
        /// </param>
        internal async Task SaveProject(DrawingDocument project, bool saveAs)
        {
            // The selections are restored in the finally block whether serialization succeeds or
            // throws.
            var selections = SuspendDocumentSelections(project);
            bool isSaved;
            try
            {
                // The result is false when the dialog is canceled or a plain save finds the
                // project unmodified; the titles are then left unchanged.
                isSaved = await AsyncEnumeratorExtensions.FromAsyncEnumerator(Task<bool>.Factory, ae => SerializeProjectAsync(ae, project, saveAs))
                                                         .WithAggregatedExceptions();
            }
            finally
            {
                ResumeDocumentSelections(selections);
            }
            if (!isSaved) return;
            _view.Presenter.UpdateTitleDocument(project);
            _view.UpdateTitleForm();
        }

        private IEnumerator<int> SerializeProjectAsync(AsyncEnumerator<bool> ae, NDrawingDocument drawingDocument, bool saveAs)
        {
            // A plain save writes to the file the view currently holds.
            string savedFileName = _view.FileProject;
            if (saveAs)
            {
                var dialog = CreateSaveFileDialogForProject();
                if (dialog.ShowDialog(_view.Window) == DialogResult.Cancel)
                {
                    ae.Result = false;
                    yield break;
                }
                savedFileName = dialog.FileName;
                // The chosen path is added to the recent files before the write is attempted.
                ConfigApplication.Instance.AddRecentFile(Program.MainForm, savedFileName);
            }
            else
            {
                // A plain save of an unmodified project does nothing and reports false.
                if (!drawingDocument.IsModified)
                {
                    ae.Result = false;
                    yield break;
                }
            }
            using (new WaitCursor(_view.Window))
            {
                // Every other modified serializable document is saved first. An exception that
                // escapes those saves stops here, before the project file is written.
                yield return Task.Factory.FromAsyncEnumerator(SaveAllDocumentsButProject).WithAwaiter(ae);
                ae.GetTaskResult();

                // If SaveSectionsToFile throws, FileProject and IsModified keep their old values.
                var sectionLoader = new SectionLoader((IFormView)_view);
                SaveSectionsToFile(sectionLoader.GetSectionsFromDocument(drawingDocument), savedFileName, PersistencyFormat.Binary, null);
                _view.FileProject = savedFileName;
                drawingDocument.IsModified = false;
            }
            ae.Result = true;
        }

        /// <summary>
        /// Collects the documents of every view in the open tabs, walked in reverse order, without
        /// duplicates. It keeps only serializable, modified documents that are not the project. The
        /// sequence is lazy and is evaluated by its caller.
        /// </summary>
        private IEnumerable<IDocument> GetModifiedDocumentsButProject()
        {
            return _view.GetAllOpenDocuments()
                        .Reverse()
                        .Select(item => item.Client)
                        .OfType<IViewPanel>()
                        .SelectMany(item => item.GetAllViews())
                        .Select(item => item.Document)
                        .Distinct()
                        .Where(item => CanSerialize(item) && item.IsModified && item.GetType() != typeof(DrawingDocument));
        }

        /// <summary>
        /// Для всех открытых макросов обновление данных для всех открытых макросов и сохранение в потоке
        /// </summary>
        /// <param name="ae">Асинхронное перечисление для <code>Wintellect.Threading.Task.Factory</code></param>
        internal IEnumerator<int> SaveAllDocumentsButProject(AsyncEnumerator ae)
        {
            // SaveDocument is called for each document as the list is built, so all saves start
            // before the first one is awaited.
            var asyncActions = GetModifiedDocumentsButProject()
                .Select(item => new {Task = SaveDocument(item), Document = item}).ToList();
            try
            {
                foreach (var item in asyncActions)
                {
                    yield return item.Task.WithAwaiter(ae);
                    // The first faulted save rethrows here, and the saves after it are not
                    // awaited.
                    ae.GetTaskResult();
                }
            }
            finally
            {
                // Обновление пользовательской программы. Важно при взаимодействии с самим устройством
                if (asyncActions.Where(item => item.Document is Macro).Any(item => item.Task.IsCompleted))
                {
                    _view.Presenter.UpdateUserProgram();
                    _view.UpdateMacrosPage();
                }
            }
        }

        /// <summary>
        /// Сериализация проекта Макроса
        /// </summary>
        /// <param name="document">Документ макроса</param>
        private Task SerializeMacro(NDrawingDocument document)
        {
            // The cast throws if the document is not a Macro. An unmodified macro returns a
            // completed task with the value false.
            var doc = (Macro)document;
            if (!((NDocument)doc).IsModified)
            {
                // Результат false
                var tcs = new TaskCompletionSource<bool>();
                return tcs.GetCompletedTask(false);
            }

            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var asyncEvent = Task.Factory.FromAsyncEnumerator(ae => SerializeMacroAsync(ae, doc));
            // The title update runs only after a successful run. Callers get asyncEvent itself, so
            // they do not wait for this update.
            asyncEvent.ContinueWith(t => _view.Presenter.UpdateTitleDocument(doc),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                uiScheduler);
            return asyncEvent;
        }

        /// <summary>
        /// True for recursion, argument, invalid-operation and missing-key exceptions.
        /// </summary>
        private static bool CanHandleException(Exception ex)
        {
            return ex is RecursionInfiniteException || ex is ArgumentException || ex is InvalidOperationException || ex is KeyNotFoundException;
        }

        /// <summary>
        /// Сериализация документа макроса
        /// </summary>
        /// <param name="ae">Асинхронное перечисление</param>
        /// <param name="doc">Макрос</param>
        private IEnumerator<int> SerializeMacroAsync(AsyncEnumerator ae, Macro doc)
        {
            using (new WaitCursor(_view.Window))
            {
                // The macro is saved into a TemplateStream keyed by IdLastUpdating. The same
                // stream is then used to reload every usage and is passed to ChangedListMacroes.
                var stream = new TemplateStream(doc.IdLastUpdating);
                try
                {
                    doc.SaveMacro(stream, false);
                }
                catch (SerializationException ex)
                {
                    // The error is rethrown with the macro's name, and the original kept as the
                    // inner exception.
                    throw new SerializationException(string.Format(Properties.Resources.MacroNotSaved, doc.DocumentName), ex);
                }

                // The recursion check runs after the stream is written and before any usage is
                // reloaded.
                ExtensionMethods.CheckMacroRecursion(doc);

                // Список открытых макросов
                var openedMacrosForCheck = _view.Presenter.FindAmongOpenedDocuments(docum => docum is Macro).OfType<Macro>().ToList();
                var projectDocument = _view.GetProjectDocument();
                // Список всех макросов, параметризованных текущим макросом
                var elementMacroes = projectDocument.ActiveLayer.Nodes
                                                    .Concat(openedMacrosForCheck.SelectMany(m => m.ActiveLayer.Nodes))
                                                    .OfType<ElementMacro>()
                                                    .SelectMany(item => Enumerable.Repeat(item, 1).Concat(item.GetChildElementMacros()))
                                                    .Where(item => Equals(item.UniqueIdMacro, ((NDocument)doc).UniqueId)).ToList();
                // Асинхронная перезагрузка макросов
                var actions = elementMacroes.Select(item => Task.Factory.FromAsyncEnumerator(ae1 => LoadAndReplaceMacroDocumentAsync(ae1, item, stream)))
                                            .ToList();
                if (actions.Count > 0)
                {
                    yield return Task.Factory.WhenAll(actions.ToArray()).WithAwaiter(ae);
                    ae.GetTaskResult();
                }

                // Инициализация макросов
                foreach (var elementMacro in elementMacroes.Select(item => item.GetParentElementsToRoot().LastOrDefault() ?? item).Distinct())
                {
                    elementMacro.InitializePropertyItemValues();
                }
                ((NDocument)projectDocument).IsModified = true;
                // Делаем документ макросроса  немодифицируемым
                ((NDocument)doc).IsModified = false;

                _view.ChangedListMacroes(((NDocument)doc).UniqueId, stream);
            }
        }

        private static IEnumerator<int> LoadAndReplaceMacroDocumentAsync(AsyncEnumerator ae, ElementMacro elementMacro, Stream stream)
        {
            // Loads a macro instance from the stream for this element. The element's title is set
            // from the loaded DocumentName before its document is replaced.
            yield return Macro.LoadAndInitializeMacroAsync(stream, elementMacro).WithAwaiter(ae);
            var macro = ae.GetTaskResult<Macro>();
            // Если это родительский элемент макроса, то его свойство "Имя макроса" должно поменяться
            elementMacro.Title = macro.DocumentName;
            elementMacro.ReplaceMacroDocument(macro);
        }

        /// <summary>
        /// Sections are added in the order given. A false return from SaveToFile becomes an
        /// InvalidOperationException.
        /// </summary>
        private static void SaveSectionsToFile(IEnumerable<NPersistentSection> sections, string filePath, PersistencyFormat format, INSerializationFilter filter)
        {
            var persistentDocument = new NPersistentDocument();
            foreach (var item in sections)
            {
                persistentDocument.Sections.Add(item);
            }
            var persistencyManager = new PersistencyManager
            {
                PersistentDocument = persistentDocument,
            };
            if (!persistencyManager.SaveToFile(filePath, format, filter))
                throw new InvalidOperationException(Properties.Resources.String30);
        }
    }
}
