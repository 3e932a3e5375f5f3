/*
 * Prepares scheme elements after loading. Plain elements start their own post-load initialization,
 * while macro elements return tasks that load their nested macro documents through this service.
 * LoadMacroesAsync fetches a macro document and sets each element's parent to the owning element.
 * It then starts initialization of each element and waits for all tasks, turning a failure into a
 * warning rather than an exception. A macro element whose root has the same macro id gets the
 * RecursiveMacro marker instead of being loaded, which stops endless nesting.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class InitializeElementService : IInitializeElementService
    {
        #region Fields

        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        #endregion Fields

        #region Constructors

        public InitializeElementService(IDrawingDocumentRepository drawingDocumentRepo)
        {
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        #endregion Constructors

        #region Methods

        public Task<Macro> CreateMacroInstanceWithChildren(Guid macroUId, Element? owner = null)
        {
            return LoadMacroesAsync(macroUId, owner);
        }

        public IEnumerable<Task> InitializeDeserializedElement(Element element)
        {
            if (element is ElementMacro macroElement)
            {
                return macroElement.InitializeAfterDeserialization(this);
            }
            else
            {
                // Nothing from this call is added to the returned tasks, so callers that wait on
                // them do not wait for this element.
                element.InitializeAfterDeserializedAsync();
                return Enumerable.Empty<Task>();
            }
        }

        public bool ExistMacro(Guid macroUId)
        {
            return _drawingDocumentRepo.ContainsMacro(macroUId);
        }

        public Macro? GetMacroInstance(System.IO.Stream template)
        {
            var macro = MacroSection.LoadMacrosFromSections(SectionLoader.GetSections(template), Macro.OwnerSectionName).SingleOrDefault();
            // The macros that the elements hold load after this returns, on the context of the caller.
            if (macro != null)
                InitializeDocumentElements(macro, null);
            return macro;
        }

        #endregion Methods

        #region InitializeMacroAfterDeserializeService

        private async Task<Macro> LoadMacroesAsync(Guid macroUId, Element? ownerElement)
        {
            //Получаем документ макроса
            Macro macro = await _drawingDocumentRepo.LoadMacroByUniqueId(macroUId);
            // A null result from the repository becomes MacroNotFoundException.
            Macro? doc = macro ?? throw new MacroNotFoundException();

            //Задачи для подготовки элементов документов к работе
            Task[] initializeTasks = InitializeDocumentElements(doc, ownerElement).ToArray();

            //Запускаем задачи и ждем их окончания
            if (initializeTasks.Length > 0)
            {
                try
                {
                    await Task.Factory.WhenAll(initializeTasks).WithAggregatedExceptions();
                }
                catch (AggregateException ae)
                {
                    // Only the message of the innermost base exception is kept as a warning, and
                    // the macro document is still returned.
                    WarningCollector.Add(ae.Flatten().GetBaseInnerException().Message);
                }
            }

            return doc;
        }

        private IEnumerable<Task> InitializeDocumentElements(NDrawingDocument macro, Element? parentMacro)
        {
            List<Task> tasks = new();
            var elements = macro.ActiveLayer.Nodes.OfType<Element>();
            foreach (Element element in elements)
            {
                element.Parent = parentMacro;

                if (element is ElementMacro elementMacro)
                {
                    // Example: inside macro A, an element for macro A finds a root with the same
                    // id, so it gets the marker and no task, and its siblings continue.
                    if (element.GetRootElement() is ElementMacro root && root.UniqueIdMacro.Equals(elementMacro.UniqueIdMacro))
                    {
                        elementMacro.MacroDocument = RecursiveMacro.Instance;
                        continue;
                    }
                }

                tasks.AddRange(InitializeDeserializedElement(element));
            }

            return tasks;
        }

        #endregion InitializeMacroAfterDeserializeService
    }
}
