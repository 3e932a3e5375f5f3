/*
 * Pastes copied diagram content into a target drawing document. Paste loads the source document
 * (the project document, or else the macro with the copied document id), picks the copied nodes by
 * GUID, gives connectors and text shapes new ids and clones elements, recording old-to-new ids in
 * a Hashtable. While domain event handlers are registered it imports ST macro and function data,
 * filters, adapts, truncates and inserts variables, then inserts the nodes into the first view
 * inside a Nevron transaction wrapped in a history transaction. Links between elements and
 * connector ports are then rebuilt through the id map, and pasted nodes are remapped to matching
 * existing variables. Errors collect in a list returned as distinct strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST.Importing;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.PasteToDiagram;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;
using IPasteService = ProgramRelayFBD.DomainLayer.Services.PasteToDiagram.IPasteService;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary>
    /// Implements the paste service; the lifecycle members of the interface do nothing here.
    /// </summary>
    internal sealed class DocumentPasteService : IPasteService
    {
        /// <summary>
        /// Every validator must accept a variable before it is pasted (see CanAddVariable).
        /// </summary>
        private readonly List<CanSupportVariableValidator> _variablesValidators = new List<CanSupportVariableValidator>();
        /// <summary>
        /// Applied in list order, each adapter receiving the previous adapter's output.
        /// </summary>
        private readonly List<VariableToProjectAdapter> _variableAdapters = new List<VariableToProjectAdapter>();
        /// <summary>
        /// Passed to PasteVariableComparer to decide whether a copied variable already exists in
        /// the target document.
        /// </summary>
        private readonly IEnumerable<IVariablesEqualityRule> _variableRules;
        private readonly IImportComponentToProject _importComponentToProject;
        /// <summary>
        /// Supplies the length limit for variable names and mapping parameter names and paths, and
        /// truncates names that exceed it.
        /// </summary>
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

        public DocumentPasteService(
            IEnumerable<CanSupportVariableValidator> variableValidators, 
            IEnumerable<VariableToProjectAdapter> variableAdapters,
            IImportComponentToProject importComponentToProject,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            // Sequences are copied into the lists here; a null sequence throws instead of being
            // treated as empty.
            _variablesValidators.AddRange(variableValidators ?? throw new ArgumentNullException(nameof(variableValidators)));
            _variableAdapters.AddRange(variableAdapters ?? throw new ArgumentNullException(nameof(variableAdapters)));

            // The equality rules are a fixed set of three created here, not injected.
            _variableRules = new List<IVariablesEqualityRule>
            {
                new NetworkVariablesEqualityRule(),
                new ArrayVariableEqualityRule(),
                new ArrayElementEqualityRule(),
            };

            _importComponentToProject = importComponentToProject ?? throw new ArgumentNullException(nameof(importComponentToProject));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        /// <summary>
        /// Gets the name of the service
        /// </summary>
        public string Name
        {
            // Returns a constant; the setter discards any assigned value.
            get => "IPasteService";
            set {}
        }

        /// <summary>
        /// Gets a service status
        /// </summary>
        public ServiceStatus Status => default;

        /// <summary>
        /// Pastes drowing from clipboard
        /// </summary>
        /// <param name="drawingObject">The drawing object to be pasted.</param>
        /// <param name="document">The drawing document to paste in.</param>
        /// <returns>List of errors.</returns>
        public async Task<IEnumerable<string>> Paste(DrawingDataObject drawingObject, DrawingDocument document, IProgressHost<int> progress, IDrawingDocumentRepository drawingDocumentRepository, Device device, IMappingParameterRepository mappingParameterRepository)
        {
            if (drawingObject == null)
            {
                throw new ArgumentNullException(nameof(drawingObject));
            }

            var errorLog = new List<string>();
            // Maps each original element id to its clone's new id; filled by CloneWithNewUniqueId
            // and later also looked up with original port ids when connectors are reconnected.
            var newElementsIds = new Hashtable();

            var container = new DynamicInOutProxy();
            // The project document is tried first; if that yields null the macro whose id matches
            // the copied document is loaded, and if that is also null the paste fails with
            // InvalidOperationException.
            var docWrappedValue = await drawingDocumentRepository.LoadProjectDocumentWithoutVariableReferences(container, device);
            DrawingDocument refDocument = docWrappedValue ??
                await drawingDocumentRepository.LoadMacroByUniqueId(drawingObject.DocumentUniqueId)
                    ?? throw new InvalidOperationException();
            
            // Only nodes on the reference document's active layer whose ids appear in ElementGuids
            // are taken.
            var drawingElements = refDocument.ActiveLayer.Nodes.Where(item => drawingObject.ElementGuids.Contains(item.UniqueId)).ToList();
            var connectors = drawingElements.OfType<Connector>().ToList();

            // Connectors and text shapes keep their instances but get fresh ids here, whereas
            // elements are cloned below; this must run before the dictionary on the next step so
            // its keys are the new connector ids used later in RestoreConnectionsBetweenElements.
            foreach (var item in connectors.Concat(drawingElements.OfType<NTextShape>().Cast<NDiagramElement>()))
            {
                item.UniqueId = Guid.NewGuid();
            }

            // Records each connector's original output and input port ids before the elements are
            // cloned, so ports can be found again through newElementsIds after insertion.
            var connectorsPlugsDictionary = connectors.ToDictionary(connector => connector.UniqueId,
                connector => (outputPort: connector.GetOutputPort().UniqueId, inputPort: connector.GetInputPort().UniqueId));
            var elements = drawingElements.OfType<Element>().Select(element => (Element)element.CloneWithNewUniqueId(newElementsIds)).ToList();
            // Clones drop every link to other elements; links are rebuilt after insertion by
            // RestoreConnectedElements.
            elements.ForEach(item => item.UnlinkFromAllElements());

            // add custom elements of ST functions
            var macroes = await drawingDocumentRepository.LoadAllMacros().ToListAsync();
            progress.Reset(Resources.MacroTemplatesPaste, macroes.Count);
            // Rename and replace events raised while this scope is open are routed to a handler
            // built from the cloned ST function and function block elements.
            var handler = new ImportingStElementEventHandler(
                elements.OfType<StFunctionElement>().ToArray(),
                elements.OfType<StFunctionBlockElement>().ToArray()
                );
            // The four registrations are combined with Union and disposed at the end of the using
            // block, so the handlers are active only for the rest of this paste.
            using (DomainEvents.RegisterHandler<InvokedFromBlockFunctionRenamed>(handler.Handle)
                       .Union(DomainEvents.RegisterHandler<FunctionReplaced>(handler.Handle))
                       .Union(DomainEvents.RegisterHandler<FunctionBlockReplaced>(handler.Handle))
                       .Union(DomainEvents.RegisterHandler<FunctionBlockRenamed>(handler.Handle)))
            {
                // The macro the content was copied from is excluded from the import; missing
                // functions or function blocks data is passed as empty arrays.
                await _importComponentToProject.ImportFromClipboard(
                    new ImportFromClipboardRequest(
                        macroes.Where(item => item.UniqueId != drawingObject.DocumentUniqueId).ToArray(),
                        drawingObject.FunctionsData ?? Array.Empty<ImportingStComponentData>(),
                        drawingObject.FunctionBlocksData ?? Array.Empty<ImportingStComponentData>()));

                // report macros paste progress
                if (macroes.Count > 0)
                {
                    // Progress was reset to the macro count, so one report of that count completes
                    // the stage once the import has finished.
                    progress.Report(macroes.Count);
                }

                foreach (var element in elements)
                {
                    // Called for every clone before any variable or node is added to the target.
                    element.CanPasteToDocument(document);
                }

                // Variables come from the reference document, limited to those whose ids were
                // copied.
                var variablesCopied = refDocument.ManagerInfoVariables.GetVariables()
                    .Where(item => drawingObject.VariableGuids.Contains(item.UniqueId)).ToList();

                // Order matters: copied variables are filtered and adapted, over-long names are
                // truncated, and only then are they added to the target.
                var addingVariables = GetAddingVariables(variablesCopied, document, errorLog);
                EnsureVariableNamesByMaxLength(addingVariables, errorLog);
                InsertVariablesInDocument(document, addingVariables, progress, mappingParameterRepository, errorLog);

                // The first view of the target document receives the pasted nodes.
                var originalDrawingView = (NDrawingView)document.Views.First();

                // If the document has no HistoryManager the paste is not grouped into one undoable
                // action and no connect actions are recorded.
                var history = document.GetHistoryService() as HistoryManager;
                history?.StartTransaction(new GroupAction("Paste", document));

                try
                {
                    var result = PasteToDrawingView(
                        originalDrawingView,
                        drawingObject.DocumentUniqueId,
                        elements,
                        connectors,
                        drawingElements.OfType<NTextShape>(),
                        drawingObject,
                        connectorsPlugsDictionary,
                        newElementsIds,
                        progress);

                    progress.Report(1);

                    if (result.Succeeded)
                    {
                        // PasteToDrawingView single-selects the inserted nodes, so the selection
                        // holds the pasted elements here.
                        var selected = originalDrawingView.Selection.Nodes.OfType<Element>().ToList();

                        // Nothing was copied and nothing was inserted, so only accumulated
                        // messages are returned.
                        if (selected.Count == 0 && drawingElements.Count == 0)
                            return errorLog.Distinct();

                        // A selection equal to the source nodes means the original instances, not
                        // the clones, ended up selected, which is treated as an error.
                        if (selected.SequenceEqual(drawingElements))
                        {
                            throw new InvalidOperationException();
                        }

                        progress.Reset(Resources.LinksRestoring, 1);
                        // Floating ports are reset before variables are remapped and
                        // OnPastedToDocument is called.
                        ResetElementFloatingPorts(selected);
                        foreach (var node in selected)
                        {
                            // When a node is rebound to an existing variable, each of its
                            // connectors is recorded as a ConnectAction so the change is part of
                            // the paste history.
                            if (RemapVariables(node, document.ManagerInfoVariables, variablesCopied))
                            {
                                foreach (var connector in node.GetConnectors())
                                {
                                    history?.Record(new ConnectAction(connector));
                                }
                            }

                            node.OnPastedToDocument();
                        }

                        progress.Report(1);
                        return errorLog.Distinct();
                    }
                    // On a failed insertion, the variables added earlier are removed again and all
                    // transaction errors are joined with "<br/>" into a single entry.
                    document.RemoveVariableDescriptors(addingVariables);
                    errorLog.Add(string.Join("<br/>", result.ErrorLog.ToArray()));
                    return errorLog.Distinct();
                }
                catch (Exception)
                {
                    // The history transaction is rolled back and the exception rethrown to the
                    // caller.
                    history?.Rollback();
                    throw;
                }
                finally
                {
                    // Runs on every exit from the try, including the early returns above.
                    history?.Commit();
                }
            }
        }

        /// <summary>
        /// Adds pasted variables to the target and announces network variables; an empty input
        /// returns without touching progress.
        /// </summary>
        private void InsertVariablesInDocument(DrawingDocument document, IEnumerable<BaseVariableInfo> addingVariables, IProgressHost<int> progress, IMappingParameterRepository mappingParameterRepository, List<string> errorLog)
        {
            List<BaseVariableInfo> variables = addingVariables.ToList();
            if (variables.Count <= 0)
            {
                return;
            }

            progress.Reset(Resources.VariablePaste, 1);
            // Variables are owned by the target document before they enter its variable manager.
            SetOwnerVariableDescriptors(variables, document.UniqueId);
            document.ManagerInfoVariables.AddRange(variables);

            // Every parameter name and path in the repository is checked, not just those of pasted
            // variables; any over the limit adds a single message.
            if (mappingParameterRepository.LoadParameterNames().Any(item => item.Length > _truncateNameToMaxLengthService.GetMaxLength()) ||
                mappingParameterRepository.LoadUniqueParameterPaths().Any(item => item.Length > _truncateNameToMaxLengthService.GetMaxLength()))
            {
                errorLog.Add(Resources.VariableParameterNameMustBeLess200Characters);
            }

            // Each pasted network variable raises a deferred NetworkVariableAddedEvent carrying
            // the mapping parameter loaded for its id.
            foreach (var variable in variables.OfType<NetworkVariableInfo>())
            {
                var mappingParameter = mappingParameterRepository.LoadByVariableUniqueId(variable.UniqueId);
                DomainEvents.RaiseWithDeferredCreation(() => new NetworkVariableAddedEvent(variable.UniqueId, mappingParameter));
            }

            progress.Report(1);
        }

        /// <summary>
        /// Centers the nodes in the viewport, inserts them, selects them and rebuilds links inside
        /// one document transaction; failures come back as an error result instead of an exception.
        /// </summary>
        private static NTransactionResult PasteToDrawingView(
            NDrawingView originalDrawingView,
            Guid sourceDocumentGuid,
            IEnumerable<Element> clonedElements,
            IEnumerable<Connector> connectors,
            IEnumerable<NTextShape> comments,
            DrawingDataObject drawingDataObject,
            Dictionary<Guid, (Guid outputPort, Guid inputPort)> connectorsPlugsDictionary,
            IDictionary newElementsIds,
            IProgressHost<int> progress)
        {
            var clonedCollection = clonedElements.ToList();
            var connectorsCollection = connectors.ToList();

            progress.Reset(Resources.ElementsPaste, 1);
            
            // BeginInit is paired with EndInit on both the success and error paths.
            originalDrawingView.BeginInit();

            // Clones, connectors and text shapes are moved and inserted together as one node list.
            var itemsNodes = clonedCollection
                .Concat(connectorsCollection.Cast<NDiagramElement>())
                .Concat(comments)
                .ToNNodeList();

            var copyResult = new NTransactionResult(NDR.TransactionPaste);

            originalDrawingView.Document.StartTransaction(NDR.TransactionPaste);

            try
            {
                var batchTranslate = new NBatchTranslate(null, itemsNodes);
                NRectangleF itemsBounds = batchTranslate.Bounds;
                NRectangleF viewBounds = originalDrawingView.Viewport.Bounds;

                // The offset moves the items' center onto the viewport's center; with viewport X 0
                // and Right 100 (center 50) and items X 200 and Right 240 (center 220), translateX
                // is 50 - 220 = -170.
                float translateX = (float)(((double)viewBounds.X + viewBounds.Right) / 2 - ((double)itemsBounds.X + itemsBounds.Right) / 2);
                float translateY = (float)(((double)viewBounds.Y + viewBounds.Bottom) / 2 - ((double)itemsBounds.Y + itemsBounds.Bottom) / 2);
                copyResult.Combine(batchTranslate.Translate(translateX, translateY, true, false), false);
                // Nodes are inserted at the end of the active layer, after its existing children.
                copyResult.Combine(
                    new NBatchInsert(
                        originalDrawingView.Document,
                        itemsNodes).Insert(
                        originalDrawingView.Document.ActiveLayer,
                        originalDrawingView.Document.ActiveLayer.ChildrenCount(null),
                        false),
                        false);
                // Leaves exactly the pasted nodes selected, which Paste relies on afterwards.
                originalDrawingView.Selection.SingleSelect(itemsNodes);

                // Keys and values arrays are paired by index; keys are translated to the clones'
                // new ids, while values stay original and are resolved in
                // RestoreConnectedElements.
                IEnumerable<(Guid, Guid)> connectedElementsGuids = drawingDataObject.ConnectedElementsGuidsKeys.Select((item, i) => (
                    (Guid)newElementsIds[item],
                    drawingDataObject.ConnectedElementsGuidsValues[i]));

                // All elements on the active layer are searched, so a pasted element can be linked
                // to one that was already in the document.
                RestoreConnectedElements(
                    originalDrawingView.Document.ActiveLayer.Nodes.OfType<Element>(), connectedElementsGuids, newElementsIds);

                // Runs after insertion so connectors attach to the ports of the inserted clones.
                RestoreConnectionsBetweenElements(connectorsCollection, clonedCollection, connectorsPlugsDictionary, newElementsIds);
            }
            catch (Exception ex)
            {
                // The document transaction is rolled back and the exception stored in the result
                // with Error status.
                originalDrawingView.Document.Rollback();
                originalDrawingView.EndInit();
                copyResult.LogError(ex);
                copyResult.Status = TransactionResultStatus.Error;
                return copyResult;
            }

            originalDrawingView.Document.Commit();
            
            originalDrawingView.EndInit();

            return copyResult;
        }

        /// <summary>
        /// Rebinds an element's variable to an existing target variable equivalent to the copied
        /// one, returning true only when that happens.
        /// </summary>
        private static bool RemapVariables(
            Element element,
            VariableInfoManager manager,
            IEnumerable<IVariableDescriptor> copyVariables)
        {
            // Elements without a variable property, or whose variable was not among the copied
            // ones, are left unchanged.
            if (element.Property is not IElementVariableProperty elementVariable)
            {
                return false;
            }

            Guid variableId = elementVariable.VariableUniqueId;
            IVariableDescriptor sourceVar = copyVariables.FirstOrDefault(v => v.UniqueId == variableId);

            if (sourceVar is null)
            {
                return false;
            }

            // A match needs a different id, the same runtime type, the same TypeVariable and
            // NameVariable and, for arrays, an equal ArrayType; the first match found is used.
            BaseVariableInfo existVar = manager.GetVariables().FirstOrDefault(v => 
                v.UniqueId != variableId 
                && v.GetType() == sourceVar.GetType()
                && v.TypeVariable == sourceVar.TypeVariable
                && v.NameVariable == sourceVar.NameVariable
                && copiedVariable(sourceVar, v));

            bool isRemapped = existVar is not null;

            if (existVar is not null)
            {
                elementVariable.VariableDescriptor = existVar;
            }

            return isRemapped;

            // Pairs that are not both arrays pass this check, leaving the decision to the other
            // conditions.
            static bool copiedVariable(IVariableDescriptor copiedVariable, IVariableDescriptor existVariable)
            {
                if (copiedVariable is IArrayVariableInfo copyArray && existVariable is IArrayVariableInfo existArray)
                {
                    return copyArray.ArrayType!.Equals(existArray.ArrayType);
                }

                return true;
            }
        }

        /// <summary>
        /// Rebuilds two-way links between elements from pairs of a new left id and an original
        /// right id.
        /// </summary>
        private static void RestoreConnectedElements(
            IEnumerable<Element> allExistElements,
            IEnumerable<(Guid LeftShapeGuid, Guid RightShapeGuid)> connectedElementsGuids,
            IDictionary newElementsIds)
        {
            var allExistElementsDict = allExistElements.ToDictionary(item => item.UniqueId);

            foreach ((Guid LeftShapeGuid, Guid RightShapeGuid) in connectedElementsGuids)
            {
                // A missing left element throws, since its id was translated to a pasted clone.
                if (!allExistElementsDict.TryGetValue(LeftShapeGuid, out Element leftElement))
                {
                    throw new InvalidOperationException();
                }
                // A right id that was copied is translated to its clone; otherwise it is kept only
                // when the left element is an IVariableDescriptorContainer, pointing at an element
                // already present, and in every other case the pair is skipped.
                Guid rightGuid = newElementsIds.Contains(RightShapeGuid)
                    ? (Guid)newElementsIds[RightShapeGuid]
                    : leftElement is IVariableDescriptorContainer ? RightShapeGuid : Guid.Empty; 

                if (rightGuid == Guid.Empty || !allExistElementsDict.TryGetValue(rightGuid, out Element rightElement))
                {
                    continue;
                }

                rightElement.AddToLinkedElementList(leftElement);
                leftElement.AddToLinkedElementList(rightElement);
            }
        }

        /// <summary>
        /// Returns the copied variables that are not already in the target and pass every
        /// validator, after running them through the adapters.
        /// </summary>
        private ICollection<BaseVariableInfo> GetAddingVariables(
            IEnumerable<BaseVariableInfo> allVariables, 
            DrawingDocument document, 
            ICollection<string> errorLog)
        {
            List<BaseVariableInfo> currentVariables = document.ManagerInfoVariables.GetVariables().ToList();
            var addingVariable = new List<BaseVariableInfo>();
            var adaptedArrays =
                new Dictionary<Guid, ArrayVariableInfo>();

            // Except with the rule-based comparer drops variables equal to existing ones and
            // duplicates among the copied ones; validation runs lazily during the loop, so
            // validators log only for variables that got past Except.
            var pasted =
                allVariables
                    .Except(currentVariables, new PasteVariableComparer(_variableRules))
                    .Where(v =>
                        CanAddVariable(v, errorLog));
            foreach (BaseVariableInfo variableInfo in pasted)
            {
                // Each adapter gets the previous result and the target's variables as they were
                // before this paste.
                var adaptedInfo = _variableAdapters.Aggregate(variableInfo, (current, adapter) =>
                    adapter.AdaptVariable(current, currentVariables));
                // When an array element's parent array was adapted into a new array with a
                // different id, the element is bound to that new array; this needs the parent to
                // come before its elements in the sequence.
                if (adaptedInfo is ArrayElementVariableInfo arrayElement
                    && variableInfo is ArrayElementVariableInfo curArrayElement
                    && adaptedArrays.TryGetValue(curArrayElement.ParentUniqueId, out var array)
                    && array.UniqueId != curArrayElement.ParentUniqueId)

                {
                    if (arrayElement.UniqueId == variableInfo.UniqueId)
                    {
                        // An element the adapters returned unchanged is cloned with a new id so
                        // the copied instance is not rebound.
                        arrayElement = arrayElement.CloneWithNewId() as ArrayElementVariableInfo;
                    }

                    arrayElement?.BindToParent(array);
                    adaptedInfo = arrayElement;
                }
                else if (adaptedInfo is ArrayVariableInfo arrayInfo)
                {
                    // Records each adapted array under its original id for the elements that
                    // follow.
                    adaptedArrays.Add(variableInfo.UniqueId, arrayInfo);
                }

                addingVariable.Add(adaptedInfo);
            }

            return addingVariable;
        }

        private bool CanAddVariable(BaseVariableInfo info, ICollection<string> errorLog)
        {
            // All stops at the first rejecting validator, so later validators neither run nor log
            // for that variable.
            return _variablesValidators.All(v => v.Validate(info, errorLog));
        }
        
        private static void SetOwnerVariableDescriptors(IEnumerable<BaseVariableInfo> variableInfos, Guid documentUniqueId)
        {
            foreach (var variableInfo in variableInfos)
            {
                variableInfo.OwnerUniqueId = documentUniqueId;
            }
        }

        /// <summary>
        /// Resets floating ports only for elements whose floating ports are all available.
        /// </summary>
        private static void ResetElementFloatingPorts(IEnumerable<Element> elements)
        {
            foreach (var port in elements.SelectMany(GetAvailableFloatPorts))
            {
                port.ResetFloatingPort();
            }
        }

        private static IEnumerable<PortConnection> GetAvailableFloatPorts(Element element)
        {
            var floatingPorts = element.GetFloatingPorts().ToList();

            // A single unavailable floating port leaves all of that element's floating ports
            // untouched.
            return !floatingPorts.Any(item => !item.IsAvailable())
                ? floatingPorts
                : Enumerable.Empty<PortConnection>();
        }

        private static void RestoreConnectionsBetweenElements(
            IEnumerable<Connector> connectors, IEnumerable<Element> elements,
            IDictionary<Guid, (Guid outputPort, Guid inputPort)> connectionsPortsDictionary,
            IDictionary newElementsIds)
        {
            // Indexes the ports of the inserted clones by their new ids; a duplicate port id would
            // make ToDictionary throw.
            var portDictionary = elements
                .SelectMany(item => item.Ports.Nodes.Cast<PortConnection>())
                .ToDictionary(item => item.UniqueId);

            // Throws when a port cannot be found rather than leaving a connector half attached.
            PortConnection GetPortByUniqueId(Guid portId)
            {
                if (!portDictionary.TryGetValue(portId, out var port))
                {
                    throw new InvalidOperationException();
                }

                return port;
            }

            foreach (var connector in connectors)
            {
                // Each connector's recorded original port ids are translated through
                // newElementsIds to the clones' ports and connected output to input.
                connector.ConnectTo(
                    GetPortByUniqueId((Guid)newElementsIds[connectionsPortsDictionary[connector.UniqueId].outputPort]),
                    GetPortByUniqueId((Guid)newElementsIds[connectionsPortsDictionary[connector.UniqueId].inputPort]));
            }
        }
        
        /// <summary>
        /// Truncates over-long variable names in place and logs one message however many names were
        /// shortened.
        /// </summary>
        private void EnsureVariableNamesByMaxLength(IEnumerable<BaseVariableInfo> variables, List<string> errorLog)
        {
            BaseVariableInfo[] variableNamesExceedTheMaximumAllowedLength =
                variables.Where(item => item.NameVariable.Length > _truncateNameToMaxLengthService.GetMaxLength()).ToArray();
            
            if (variableNamesExceedTheMaximumAllowedLength.Any())
            {
                errorLog.Add(Resources.VariableNameMustBeLess200Characters);
                variableNamesExceedTheMaximumAllowedLength.ForEach(variable =>
                    variable.NameVariable =
                        _truncateNameToMaxLengthService.Truncate(variable.NameVariable));
            }
        }

        /// <summary>
        /// Reference provisioning is not supported by this service.
        /// </summary>
        public object ProvideReference(Type referenceType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Pause, Restart, Resume, Start and Stop have no effect on this service.
        /// </summary>
        public void Pause()
        {
        }

        public void Restart()
        {
        }

        public void Resume()
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
