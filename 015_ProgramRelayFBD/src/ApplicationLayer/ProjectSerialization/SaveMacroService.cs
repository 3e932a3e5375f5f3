/*
 * Saves macro documents and spreads a saved macro to everything that embeds it. Save runs inside
 * suspended view selection, synchronizes inputs and outputs, and serializes only a modified macro.
 * Serializing stores the macro, then finds every ElementMacro in the project layer and in open
 * macros, nested ones included, that refers to it by UniqueId. It reloads their macro documents in
 * parallel, re-initializes property values on their topmost ancestors and marks the project
 * modified. SaveAs renames and stores the macro without this propagation.
 */
using ProgramRelayFBD.Macroes;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using System;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Behaviors;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class SaveMacroService: ISaveMacroService
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private readonly IInitializeElementService _initializeElement;
        private readonly ISuspendViewSelectionService _suspendNViewSelection;

        public SaveMacroService(
            IDrawingDocumentRepository drawingDocumentRepo,
            IInitializeElementService initializeElement,
            ISuspendViewSelectionService suspendNViewSelection
        ) {
            _drawingDocumentRepo = drawingDocumentRepo;
            _initializeElement = initializeElement;
            _suspendNViewSelection = suspendNViewSelection;
        }

        public async Task Save(Macro macro, ISerializationView mainView, IMessageStreamOut messageStreamOut)
        {
            await _suspendNViewSelection.SuspendAndResume(macro, async () =>
            {
                try
                {
                    macro.SynchronizeInputOutput();
                    await SerializeMacro(macro, mainView).WithAggregatedExceptions();
                }
                catch (AggregateException aggregatedException)
                {
                    // Only AggregateException is caught here; the user sees the message of the
                    // innermost exception after flattening, and other exception types propagate.
                    var message = aggregatedException.Flatten().GetBaseException().Message;
                    messageStreamOut.WriteMessage(message);
                }
            }).WithAggregatedExceptions();
        }

        public async Task SaveAs(Macro macro, string newName, IMainPresenter mainPresenter)
        {
            macro.SynchronizeInputOutput();
            // Re-initialized with the new name before storing, so the store and the window title
            // use the new identity. Embedding elements are not reloaded.
            macro.InitializeAsNew(newName);
            mainPresenter.UpdateTitleDocument(macro);
            await _drawingDocumentRepo.Store(macro);
            macro.MarkAsSaved();
        }

        /// <summary>
        /// May affect macro and all openned macro documents.
        /// </summary>
        private static async Task LoadAndReplaceMacroDocumentAsync(ElementMacro elementMacro, Guid macroUId, IInitializeElementService initializeElement)
        {
            // Builds a fresh instance with its children from the macro id and puts it in place of
            // the element's current document.
            var newInstance = await initializeElement.CreateMacroInstanceWithChildren(macroUId, elementMacro);
            elementMacro.ReplaceMacroDocument(newInstance);
        }

        private Task SerializeMacro(NDrawingDocument document, ISerializationView mainView)
        {
            var doc = (Macro)document;
            // An unmodified macro yields an already completed task: nothing is stored and the
            // title is not updated.
            if (!doc.IsModified)
            {
                var completedTask = new TaskCompletionSource<bool>();
                completedTask.SetResult(false);
                return completedTask.Task;
            }

            // Captured before serialization starts, so the title update runs on the calling
            // thread's context. TaskScheduler.FromCurrentSynchronizationContext throws
            // InvalidOperationException when that thread has no synchronization context.
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            var task = SerializeMacroAsync(doc, mainView);
            // The continuation runs only on success. The serialization task is returned, not the
            // continuation, so a caller's await may finish before the title is updated.
            task.ContinueWith(t =>
            {
                mainView.Presenter.UpdateTitleDocument(doc);
            }, default, TaskContinuationOptions.OnlyOnRanToCompletion, context);
            return task;
        }

        private async Task SerializeMacroAsync(Macro doc, ISerializationView mainView)
        {
            // Both checks run before anything is stored.
            doc.CheckMacroRecursion();
            doc.UpdateInputsOutputsMetaData();

            using (new WaitCursor(mainView.Window))
            {
                //Сохраняем сам макрос
                await _drawingDocumentRepo.Store(doc);
                doc.MarkAsSaved();
                //Затем ищем все открытые документы, к которым имеет отношение сохраняемый макрос
                //и обновляем их тоже.
                var openedMacroes = mainView.Presenter.FindAmongOpenedDocuments((IDocument docum) => docum is Macro)
                    .OfType<Macro>().ToList();

                //А также элементы схемы и макросы внутри макросов.
                var projectDocument = mainView.GetProjectDocument();
                // Each ElementMacro is expanded into itself plus its nested child element macros,
                // then filtered by the saved macro's id. For example, a project node A that refers
                // to M and has a child B also referring to M yields both A and B. The list is
                // materialized because it is walked twice.
                var elementMacros = projectDocument.ActiveLayer.Nodes
                    .Concat(openedMacroes.SelectMany(m => m.ActiveLayer.Nodes))
                    .OfType<ElementMacro>()
                    .SelectMany(item => Enumerable.Repeat(item, 1).Concat(item.GetChildElementMacros()))
                    .Where(item => Equals(item.UniqueIdMacro, doc.UniqueId) && item.MacroDocument is Macro)
                    .ToList();
                var tasks = elementMacros
                     .Select(item => LoadAndReplaceMacroDocumentAsync(item, doc.UniqueId, _initializeElement))
                     .ToList();

                // Skips WhenAll when no element refers to the saved macro.
                if (tasks.Count > 0)
                {
                    await Task.Factory.WhenAll(tasks.ToArray()).WithAggregatedExceptions();
                }

                // Each affected element is replaced by the last entry of its parent chain, or by
                // itself when it has no parent, and Distinct keeps shared roots once. In the A and
                // B example both map to A, so A is initialized once.
                foreach (var elementMacro in elementMacros
                        .Select(item => item.GetParentElementsToRoot().LastOrDefault() ?? item)
                        .Distinct())
                {
                    elementMacro.InitializePropertyItemValues();
                }

                // The project changed through its embedded macros, while the macro itself has just
                // been stored.
                projectDocument.IsModified = true;
                doc.IsModified = false;
            }
        }
    }
}
