/*
 * Keeps an in-memory map from document unique id to store models, holding one project document and
 * any number of macro documents, and rebuilds live diagram documents from it. The store methods
 * snapshot the active layer's elements, connectors and comment blocks into store models. The load
 * methods translate those models back, create the document from a snapshot, batch-insert the nodes
 * in their recorded z-order, and then relink elements and connectors by unique id. While a load
 * runs, domain event handlers collect z-orders and discovered references into restore command
 * lists, which run only once the document and project settings exist. The project settings
 * repository is cleared and refilled on every project load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class DrawingDocumentRepository : IDrawingDocumentRepository, IDocumentStoreModelsSerializer
    {
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;
        private readonly IDocumentModelSerializer _documentModelSerializer;

        /// <summary>
        /// Keyed by document UniqueId and shared by project and macro models. Store overwrites any
        /// entry with the same id. Deserialize replaces the whole instance, which is why the field
        /// is not readonly.
        /// </summary>
        private Dictionary<Guid, BaseDocumentStoreModel> _dictionary = new Dictionary<Guid, BaseDocumentStoreModel>();

        public DrawingDocumentRepository(IDeviceTargetRepository deviceTargetRepo,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            IDocumentModelSerializer documentModelSerializer)
        {
            // Every dependency is required, so a null argument fails here rather than later inside
            // a store or load.
            _deviceTargetRepo = deviceTargetRepo ?? throw new ArgumentNullException(nameof(deviceTargetRepo));
            _projectSettingsModelRepo =
                projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ??
                                                     throw new ArgumentNullException(
                                                         nameof(variableUniqueIdModificatorSerializer));
            _documentModelSerializer =
                documentModelSerializer ?? throw new ArgumentNullException(nameof(documentModelSerializer));
        }

        /// <summary>
        /// Only nodes on the active layer are captured; nodes on any other layer are not written to
        /// the store model.
        /// </summary>
        public async Task Store(DrawingDocument drawingDocument)
        {
            var elements = drawingDocument.ActiveLayer.Nodes.OfType<Element>().ToList();
            var connectors = drawingDocument.ActiveLayer.Nodes.OfType<Connector>().ToList();
            var commentBlocks = drawingDocument.ActiveLayer.Nodes.OfType<NTextShape>().ToList();
            if (drawingDocument is Macro macro)
            {
                // The snapshot gets a null specification, where StoreProject passes its variable
                // filter. The macro's metadata is stored without its screenshot.
                _dictionary[drawingDocument.UniqueId] = MacroStoreModel.From(macro.CreateSnapshot(null), elements,
                    connectors, commentBlocks, MacroMetaData.CreateWithoutScreenshot(macro.MetaData));
                // The event is raised only after the dictionary entry is written, so a handler can
                // already find the macro through ContainsMacro or LoadMacroByUniqueId.
                await DomainEvents.RaiseWithDeferredCreationAsync(() =>
                    new MacroTemplateStoredEvent(drawingDocument.UniqueId));
            }
            else
            {
                _dictionary[drawingDocument.UniqueId] = ProjectDocumentStoreModel.From(drawingDocument.CreateSnapshot(null),
                    elements, connectors, commentBlocks, _projectSettingsModelRepo,
                    _variableUniqueIdModificatorSerializer);
            }
        }

        /// <summary>
        /// A filtered variant of the project store. One element specification selects elements,
        /// connectors and comment blocks alike, and the variable specification filters the
        /// snapshot's variables.
        /// </summary>
        public void StoreProject(DrawingDocument drawingDocument, ISpecification<INDiagramElement> elementSpecification,
            ISpecification<BaseVariableInfo> variableSpecification)
        {
            // Macros and other non-project document types are rejected here, so this path never
            // writes a MacroStoreModel.
            if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(drawingDocument.GetType()))
            {
                throw new InvalidOperationException();
            }

            var diagramElements = drawingDocument.ActiveLayer.Nodes
                .OfType<INDiagramElement>()
                .Where(elementSpecification.IsSatisfied)
                .ToList();
            var elements = diagramElements.OfType<Element>().ToList();
            var connectors = diagramElements.OfType<Connector>();
            var commentBlocks = diagramElements.OfType<NTextShape>();
            _dictionary[drawingDocument.UniqueId] = ProjectDocumentStoreModel.From(
                drawingDocument.CreateSnapshot(variableSpecification), elements,
                connectors, commentBlocks, _projectSettingsModelRepo,
                _variableUniqueIdModificatorSerializer);
        }

        /// <summary>
        /// A lenient project load. It returns null when no project model is stored, and it falls
        /// back to an empty DeviceDescription when the device target is unknown. It restores no
        /// external variable references and raises no container events.
        /// </summary>
        public async Task<DrawingDocument?> LoadProjectDocumentWithoutVariableReferences(
            IDynamicInOutProxy dynamicInOutProxy, Device device)
        {
            // SingleOrDefault throws if the map ever holds more than one project model, so at most
            // one may be stored.
            var storeModel = _dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault();
            if (storeModel is null)
            {
                return null;
            }

            // A few stored device identifiers are renamed before lookup; see GetCorrectDevValue.
            var correctedDevValue = GetCorrectDevValue(storeModel.DocumentModel.DevValue);
            var deviceDescription = _deviceTargetRepo.GetByDevValue(correctedDevValue)?.GetDeviceDescription()
                                    ?? new DeviceDescription();
            var restoreRs485VariableCommands = new List<RestoreReferenceToModbusVariableCommand>();
            var restoreDeviceCommands = new List<RestoreReferenceToRs485DeviceCommand>();
            var restoreInterfaceCommands = new List<RestoreReferenceToInterfaceCommand>();
            var restoreExtensionModuleCommands = new List<RestoreReferenceToExtensionModuleCommand>();
            var nodeZOrders = new Dictionary<Guid, int>();
            // Handlers are registered before any settings or elements are translated, so events
            // raised during translation fill these lists and the z-order map.
            var eventRegistrationRemover =
                RegisterDomainEvents(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                    restoreExtensionModuleCommands, nodeZOrders);
            try
            {
                // Settings go first, so the repository handed to the element translator below is
                // already populated.
                RestoreProjectSettings(storeModel.ProjectSettingModels, device, deviceDescription);

                // The translator appends pairs of element and linked element id. They can be
                // resolved only after every element exists, in RestoreConnectedElements.
                var connectedElementCollection = new List<(Element, Guid)>();
                var elements = storeModel.DocumentModel.Elements
                    .Select(item => DrawingDocumentTranslator.From(item, connectedElementCollection, dynamicInOutProxy,
                        _projectSettingsModelRepo))
                    .ToList();
                // ConnectorModels may be null, which gives no connectors. The list keeps the store
                // order, and RestoreConnectionsBetweenElements matches connectors to store models
                // by that index.
                var connectors = storeModel.DocumentModel.ConnectorModels?.Select(DrawingDocumentTranslator.From) ??
                                 Enumerable.Empty<Connector>();
                var connectorCollection = new List<Connector>(connectors);
                var commentBlocks = storeModel.DocumentModel.CommentBlockModels
                    .Select(item => item.CreateTextShape()).ToList();

                var document = DrawingDocument.FromSnapshot(
                    CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription));

                await InsertElementsToDocument(elements, connectorCollection, commentBlocks, document, nodeZOrders,
                    connectedElementCollection, storeModel.DocumentModel.ConnectorModels);

                // Unique id modificators are restored only after the nodes are in the document.
                RestoreVariableUniqueIdModificators(storeModel);

                // Reference commands run last, against repositories built over the now-restored
                // settings.
                ExecuteRestoreCommands(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                    restoreExtensionModuleCommands);
                return document;
            }
            finally
            {
                // Disposing in finally removes every handler even when a step throws, so later
                // loads do not feed these local lists.
                eventRegistrationRemover?.Dispose();
            }
        }

        /// <summary>
        /// A missing id gives null. An id that maps to the project model rather than a macro throws
        /// InvalidOperationException.
        /// </summary>
        public Task<Macro?> LoadMacroByUniqueId(Guid documentUId)
        {
            if (!_dictionary.TryGetValue(documentUId, out BaseDocumentStoreModel model))
            {
                return Task.FromResult<Macro?>(null);
            }

            return LoadMacroFromStoreModel(model as MacroStoreModel ?? throw new InvalidOperationException());
        }

        /// <summary>
        /// A strict project load. It throws when no project model exists or when the corrected
        /// device identifier has no target. It also restores external variable references and
        /// raises the grouped container events.
        /// </summary>
        public async Task<DrawingDocument?> LoadProjectDocument(IDynamicInOutProxy dynamicInOutProxy, Device device)
        {
            var storeModel = _dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault() ??
                             throw new InvalidOperationException();
            var correctedDevValue = GetCorrectDevValue(storeModel.DocumentModel.DevValue);
            DeviceDescription deviceDescription = _deviceTargetRepo.GetByDevValue(correctedDevValue)
                                                      ?.GetDeviceDescription()
                                                  ?? throw new InvalidOperationException(string.Format(
                                                      Resources.String423, correctedDevValue));
            var parameterChangedEvents = new List<ContainerParameterChangedEvent>();
            var connectedElementCollection = new List<(Element, Guid)>();
            var variableReferenceFromContainerCreatedEvents = new List<VariableReferenceFromContainerCreatedEvent>();
            var restoreVariableCommands = new List<RestoreReferenceToVariableCommand>();
            var restoreRs485VariableCommands = new List<RestoreReferenceToModbusVariableCommand>();
            var restoreDeviceCommands = new List<RestoreReferenceToRs485DeviceCommand>();
            var restoreInterfaceCommands = new List<RestoreReferenceToInterfaceCommand>();
            var restoreExtensionModuleCommands = new List<RestoreReferenceToExtensionModuleCommand>();
            var nodeZOrders = new Dictionary<Guid, int>();
            // Variable-reference events from three sources, the RS-485, extension module and LoRa
            // models, all go into the single restoreVariableCommands list alongside the shared
            // registrations.
            var eventRegistrationRemover =
                RegisterDomainEvents(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                        restoreExtensionModuleCommands, nodeZOrders)
                    .Union(DomainEvents.RegisterHandler<Jalmenex.InterfaceRs485.Models.ReferenceToVariableDiscoveredEvent>(
                        ev =>
                            restoreVariableCommands.Add(
                                RestoreReferenceToVariableCommand.FromRs485(ev))))
                    .Union(
                        DomainEvents.RegisterHandler<Jalmenex.DeviceModules.Models.ReferenceToVariableDiscoveredEvent>(
                            ev =>
                                restoreVariableCommands.Add(
                                    RestoreReferenceToVariableCommand.FromExtensionModules(ev))))
                    .Union(
                        DomainEvents
                            .RegisterHandler<Jalmenex.InterfaceLora.Domain.ReferenceToVariableDiscoveredEvent>(ev =>
                                restoreVariableCommands.Add(
                                    RestoreReferenceToVariableCommand.FromInterfaceLora(ev))));
            try
            {
                // ContainerParameterChangedEvent is collected only while settings are restored;
                // the using scope ends the registration right after.
                using (DomainEvents.RegisterHandler<ContainerParameterChangedEvent>(ev =>
                           parameterChangedEvents.Add(ev)))
                {
                    RestoreProjectSettings(storeModel.ProjectSettingModels, device,
                        deviceDescription);
                }

                // The translator may return null for an element; such elements are dropped before
                // insertion.
                var elements = storeModel.DocumentModel.Elements
                    .Select(item => DrawingDocumentTranslator.From(item, connectedElementCollection, dynamicInOutProxy,
                        _projectSettingsModelRepo))
                    .Where(item => item != null)
                    .Select(item => item!)
                    .ToList();
                var connectors = storeModel.DocumentModel.ConnectorModels?.Select(DrawingDocumentTranslator.From) ??
                                 Enumerable.Empty<Connector>();
                var connectorCollection = new List<Connector>(connectors);
                var commentBlocks = storeModel.DocumentModel.CommentBlockModels
                    .Select(item => item.CreateTextShape()).ToList();

                var document = DrawingDocument.FromSnapshot(
                    CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription));

                await InsertElementsToDocument(elements, connectorCollection, commentBlocks, document, nodeZOrders,
                    connectedElementCollection, storeModel.DocumentModel.ConnectorModels);

                // Events are captured only while external references are attached to the
                // document's variable descriptors.
                using (DomainEvents.RegisterHandler<VariableReferenceFromContainerCreatedEvent>(ev =>
                           variableReferenceFromContainerCreatedEvents.Add(ev)))
                {
                    RestoreExternalVariableReferences(storeModel.ExternalVariableReferences,
                        document.ManagerInfoVariables);
                }

                RestoreVariableUniqueIdModificators(storeModel);

                // The group event is raised only when at least one reference was created. Its
                // repository wraps every variable of the new document, obtained through
                // GetVariables(null).
                if (variableReferenceFromContainerCreatedEvents.Any())
                {
                    await DomainEvents.RaiseWithDeferredCreationAsync(() =>
                        new VariableReferenceGroupCreatedEvent(variableReferenceFromContainerCreatedEvents,
                            deviceDescription,
                            new ContainersVer2.VariableInfoRepository(
                                new ProgramRelayFBD.DomainLayer.VariableInfoRepository(
                                    document.ManagerInfoVariables.GetVariables(null)))));
                }

                // Parameter changes gathered during settings restore are reported together, and
                // only if there were any.
                if (parameterChangedEvents.Any())
                {
                    await DomainEvents.RaiseWithDeferredCreationAsync(() =>
                        new ContainerChangedEvent(parameterChangedEvents, deviceDescription));
                }

                // Variable reference commands run against the document's variable manager before
                // the RS-485, interface and extension module commands.
                restoreVariableCommands.ForEach(item => item.Execute(document.ManagerInfoVariables));
                ExecuteRestoreCommands(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                    restoreExtensionModuleCommands);
                return document;
            }
            finally
            {
                eventRegistrationRemover?.Dispose();
            }
        }

        /// <summary>
        /// Select is lazy, so each macro's load starts only when the loop reaches it and is awaited
        /// before the next one begins. The dictionary must not change while this enumeration is in
        /// progress.
        /// </summary>
        public async IAsyncEnumerable<Macro?> LoadAllMacros()
        {
            foreach (var loadTask in _dictionary.Values.OfType<MacroStoreModel>().Select(LoadMacroFromStoreModel))
            {
                yield return await loadTask;
            }
        }
        
        /// <summary>
        /// Matches on the store model's DocumentModel.UniqueId, not on the dictionary key.
        /// </summary>
        public bool ContainsMacro(Guid macroUId) =>
            _dictionary.Values.OfType<MacroStoreModel>().Any(item => item.DocumentModel.UniqueId == macroUId);

        /// <summary>
        /// Both the unique id and the stored LastUpdatingId must match for a true result.
        /// </summary>
        public bool ContainsMacro(Guid macroUId, Guid lastUpdatingId) =>
            _dictionary.Values.OfType<MacroStoreModel>().Any(item =>
                item.DocumentModel.UniqueId == macroUId && item.LastUpdatingId == lastUpdatingId);

        public void Clear() => _dictionary.Clear();

        public int GetMacroCount() => _dictionary.Values.OfType<MacroStoreModel>().Count();

        /// <summary>
        /// Returns false when the id is absent; it removes project and macro entries alike.
        /// </summary>
        public bool RemoveByUniqueId(Guid uniqueId) => _dictionary.Remove(uniqueId);

        /// <summary>
        /// Returns the raw stored identifier, not the value corrected by GetCorrectDevValue. It
        /// throws when no project model, or more than one, is stored.
        /// </summary>
        public string GetProjectDevValue() =>
            (_dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault() ??
             throw new InvalidOperationException()).DocumentModel.DevValue;

        internal string Serialize() => _documentModelSerializer.Serialize(_dictionary);

        /// <summary>
        /// Writes the same map that Serialize turns into a string, but to the caller's stream.
        /// </summary>
        internal Task SerializeToStream(Stream stream) => _documentModelSerializer.SerializeToStream(_dictionary, stream);

        /// <summary>
        /// Replaces the map wholesale, discarding every model held before.
        /// </summary>
        internal void Deserialize(string data)
        {
            _dictionary = _documentModelSerializer.Deserialize(data);
        }

        /// <summary>
        /// The dictionary is copied but the store model objects are shared, so changes to a model
        /// show through both.
        /// </summary>
        public Dictionary<Guid, BaseDocumentStoreModel> GetStoreModels()
        {
            return new Dictionary<Guid, BaseDocumentStoreModel>(_dictionary);
        }

        /// <summary>
        /// Rebuilds a macro. Only NodeZOrderDiscoveredEvent is captured, and only while elements,
        /// connectors and the snapshot are created; insertion happens after that handler is
        /// removed. The device description comes from the macro target, and a missing target
        /// throws.
        /// </summary>
        private async Task<Macro?> LoadMacroFromStoreModel(MacroStoreModel storeModel)
        {
            var nodeZOrders = new Dictionary<Guid, int>();
            var connectedElementCollection = new List<(Element, Guid)>();
            List<Element> elements;
            List<Connector> connectorCollection;
            List<NTextShape> commentBlocks;
            Macro macro;
            using (DomainEvents.RegisterHandler<NodeZOrderDiscoveredEvent>(ev =>
                       nodeZOrders.Add(ev.NodeUniqueId, ev.ZOrder)))
            {
                // ElementTranslator is used here, without the dynamic in/out proxy or settings
                // repository that project loads pass.
                elements = storeModel.DocumentModel.Elements
                    .Select(item => ElementTranslator.From(item, connectedElementCollection)).ToList();
                var connectors = storeModel.DocumentModel.ConnectorModels?.Select(DrawingDocumentTranslator.From) ??
                                 Enumerable.Empty<Connector>();
                connectorCollection = new List<Connector>(connectors);
                var deviceDescription = _deviceTargetRepo.GetMacroTarget()?.GetDeviceDescription() ??
                                        throw new InvalidOperationException();
                var documentSnapshot = CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription);
                commentBlocks = storeModel.DocumentModel.CommentBlockModels
                    .Select(item => item.CreateTextShape()).ToList();

                // A stored password is decrypted and decoded as UTF-16 text. A null password
                // yields a macro with no password.
                macro = Macro.FromSnapshot(
                    new MacroDocumentSnapshot(documentSnapshot,
                        storeModel.Password != null
                            ? Encoding.Unicode.GetString(CryptoService.Decrypt(storeModel.Password))
                            : null, storeModel.LastUpdatingId),
                    storeModel.MetaData.CreateMacroMetaData());
            }

            await InsertElementsToDocument(elements, connectorCollection, commentBlocks, macro, nodeZOrders,
                connectedElementCollection, storeModel.DocumentModel.ConnectorModels);
            return macro;
        }

        /// <summary>
        /// Translates the variables, then binds each array element to the array variable whose
        /// UniqueId equals its ParentUniqueId. For example, an element with ParentUniqueId X is
        /// bound to the array with UniqueId X. When no array matches, BindToParent receives null.
        /// </summary>
        private static DrawingDocumentSnapshot CreateDocumentSnapshot(DrawingDocumentStoreModel m,
            DeviceDescription deviceDescription)
        {
            var variables = m.Variables
                .Select(Serialization.StoreModels.Variables.VariableTranslator.From)
                .ToArray();
            foreach (var arrayElement in variables.OfType<ArrayElementVariableInfo>())
            {
                arrayElement.BindToParent(variables.OfType<ArrayVariableInfo>()
                    .FirstOrDefault(variable => variable.UniqueId == arrayElement.ParentUniqueId));
            }

            return new DrawingDocumentSnapshot(
                m.UniqueId,
                new NRectangleF(m.Bounds),
                m.ApplicationVersionCreated,
                variables,
                VariableCatalogTranslator.From(m.VariableCatalogSections),
                m.LastChangingApplicationVersion,
                deviceDescription,
                new NRectangleF(m.WorkRectangle), m.KeyFileName);
        }

        /// <summary>
        /// Case-insensitive: "pr120ha" becomes "PR120h" and "PR200" becomes "PR200aca". Any other
        /// value, whatever its case, is returned unchanged.
        /// </summary>
        private static string? GetCorrectDevValue(string dev)
        {
            if (string.Equals(dev, "pr120ha", StringComparison.OrdinalIgnoreCase))
            {
                return "PR120h";
            }

            if (string.Equals(dev, "pr200", StringComparison.OrdinalIgnoreCase))
            {
                return "PR200aca";
            }

            return dev;
        }

        /// <summary>
        /// Links each pair in both directions. A linked id that matches no element is skipped
        /// silently. ToDictionary throws if two elements share a UniqueId.
        /// </summary>
        private static void RestoreConnectedElements(IEnumerable<(Element, Guid)> connectedElements,
            IEnumerable<Element> allElements)
        {
            var elementDict = allElements.ToDictionary(item => item.UniqueId);
            foreach ((Element element, Guid linkedElementId) in connectedElements)
            {
                if (elementDict.TryGetValue(linkedElementId, out Element? connectedElement))
                {
                    connectedElement.AddToLinkedElementList(element);
                    element.AddToLinkedElementList(connectedElement);
                }
            }
        }

        /// <summary>
        /// Connectors are matched to store models by position, so the two counts must be equal. For
        /// example, with three of each, store model 1 wires connectors[1] between its from and to
        /// ports.
        /// </summary>
        private static void RestoreConnectionsBetweenElements(
            ICollection<BaseConnectorStoreModel> connectorStoreModels, IList<Connector> connectors,
            IEnumerable<Element> elements)
        {
            if (connectorStoreModels.Count != connectors.Count)
            {
                throw new InvalidOperationException();
            }

            // Ports of all elements are indexed by UniqueId; a duplicate port id makes
            // ToDictionary throw.
            var portDictionary = elements
                .SelectMany(item => item.Ports.Nodes.Cast<PortConnection>())
                .ToDictionary(item => item.UniqueId);
            PortConnection? GetPortByUniqueId(Guid portId)
            {
                return portDictionary.TryGetValue(portId, out PortConnection port) ? port : null;
            }

            // Each model is unwrapped to its ConnectorStoreModel, and only the simple and feedback
            // kinds are accepted.
            foreach ((ConnectorStoreModel storeModel, int i) in connectorStoreModels.Select((item, i) =>
                         (GetConnectorStoreModel(item), i)))
            {
                connectors[i].ConnectTo(GetPortByUniqueId(storeModel.FromPortUId)!,
                    GetPortByUniqueId(storeModel.ToPortUId)!);
            }
        }

        /// <summary>
        /// Shared by project and macro loads. It orders comment blocks, elements and connectors by
        /// the recorded z-orders, batch-inserts them into the active layer, and then restores
        /// element links and connector ports.
        /// </summary>
        private static async Task InsertElementsToDocument(IReadOnlyCollection<Element> elements,
            IList<Connector> connectors, IEnumerable<NTextShape> commentBlocks, NDrawingDocument document,
            IDictionary<Guid, int> nodeZOrders, IEnumerable<(Element, Guid)> connectedElementCollection,
            ICollection<BaseConnectorStoreModel>? connectorStoreModels)
        {
            // OrderBy is stable, so nodes the comparer ranks equal keep the concatenation order:
            // comment blocks, then elements, then connectors.
            var comparer = new DiagramNodeZOrderComparer(nodeZOrders);
            var nodes = commentBlocks.Cast<NDiagramElement>().Concat(elements)
                .Concat(connectors).OrderBy(item => item, comparer)
                .ToNNodeList();
            if (nodes.Count > 0)
            {
                // Naming and the batch insert run on a thread-pool thread. The empty case skips
                // this and goes straight to relinking.
                await Task.Run(() =>
                {
                    // Only unnamed nodes get numbered, in sorted order; nodes that already have a
                    // name keep it.
                    CorrectElementNames(nodes.OfType<INDiagramElement>().Where(item => string.IsNullOrEmpty(item.Name)));

                    // A failed batch insert aborts the load with InvalidOperationException.
                    var insertResult = new NBatchInsert(document, nodes).Append(document.ActiveLayer, false);
                    if (!insertResult.Succeeded)
                    {
                        throw new InvalidOperationException();
                    }
                });
            }

            // Linking runs after insertion, so it works on nodes that are already in the document.
            RestoreConnectedElements(connectedElementCollection, elements);
            RestoreConnectionsBetweenElements(connectorStoreModels ?? Array.Empty<BaseConnectorStoreModel>(),
                connectors, elements);
        }

        /// <summary>
        /// Combines the registrations shared by both project loads into one remover. The z-order
        /// handler uses Add, so with the Dictionary the callers pass, a second event for the same
        /// node id throws.
        /// </summary>
        private static DomainEvents.DomainEventRegistrationRemover RegisterDomainEvents(
            ICollection<RestoreReferenceToModbusVariableCommand> restoreModbusVariableCommands,
            ICollection<RestoreReferenceToRs485DeviceCommand> restoreDeviceCommands,
            ICollection<RestoreReferenceToInterfaceCommand> restoreInterfaceCommands,
            ICollection<RestoreReferenceToExtensionModuleCommand> restoreExtensionModuleCommands,
            IDictionary<Guid, int> nodeZOrders)
        {
            return (DomainEvents.RegisterHandler<ReferenceToModbusVariableDiscoveredEvent>(ev =>
                    restoreModbusVariableCommands.Add(RestoreReferenceToModbusVariableCommand.FromEvent(ev))))
                .Union(DomainEvents.RegisterHandler<ReferenceToRs485DeviceDiscoveredEvent>(ev =>
                    restoreDeviceCommands.Add(RestoreReferenceToRs485DeviceCommand.FromEvent(ev))))
                .Union(DomainEvents.RegisterHandler<ReferenceToInterfaceDiscoveredEvent>(ev =>
                    restoreInterfaceCommands.Add(RestoreReferenceToInterfaceCommand.FromEvent(ev))))
                .Union(DomainEvents.RegisterHandler<ReferenceToExtensionModuleDiscoveredEvent>(ev =>
                    restoreExtensionModuleCommands.Add(RestoreReferenceToExtensionModuleCommand.FromEvent(ev))))
                .Union(DomainEvents.RegisterHandler<NodeZOrderDiscoveredEvent>(ev =>
                    nodeZOrders.Add(ev.NodeUniqueId, ev.ZOrder)));
        }

        /// <summary>
        /// Runs the commands in a fixed order: Modbus variables, RS-485 devices, interfaces, then
        /// extension modules. Each group uses a fresh repository over the project settings.
        /// </summary>
        private void ExecuteRestoreCommands(
            List<RestoreReferenceToModbusVariableCommand> restoreModbusVariableCommands,
            List<RestoreReferenceToRs485DeviceCommand> restoreDeviceCommands,
            List<RestoreReferenceToInterfaceCommand> restoreInterfaceCommands,
            List<RestoreReferenceToExtensionModuleCommand> restoreExtensionModuleCommands)
        {
            var rs485VariableRepo = new ModbusVariableRepository(_projectSettingsModelRepo);
            restoreModbusVariableCommands.ForEach(item => item.Execute(rs485VariableRepo));
            var rs485DeviceRepo = new Rs485DeviceRepository(_projectSettingsModelRepo);
            restoreDeviceCommands.ForEach(item => item.Execute(rs485DeviceRepo));
            var rs485InterfaceRepo = new Rs485InterfaceRepository(_projectSettingsModelRepo);
            restoreInterfaceCommands.ForEach(item => item.Execute(rs485InterfaceRepo));
            var extensionModuleRepo = new ExtensionModuleRepository(_projectSettingsModelRepo);
            restoreExtensionModuleCommands.ForEach(item => item.Execute(extensionModuleRepo));
        }

        /// <summary>
        /// Clears the settings repository and refills it from the store models. ToList forces all
        /// translation to finish before the first Add.
        /// </summary>
        private void RestoreProjectSettings(IEnumerable<BaseProjectSettingStoreModel> storeModels, Device device,
            DeviceDescription deviceDescription)
        {
            _projectSettingsModelRepo.Clear();
            // Created on the first request from any translated setting through ??=, and then
            // shared by all of them. If no setting asks for it, it is never built.
            NetworkVariableFunctionManager functionManager = null!;
            var restoredModelInfos = storeModels.Select(item =>
                ProjectSettingTranslator.From(item, device,
                    () => functionManager ??= new NetworkVariableFunctionManager(
                        deviceDescription.MasterModbus.ReadFunctions,
                        deviceDescription.MasterModbus.WriteFunctions), deviceDescription)).ToList();
            foreach (var modelInfo in restoredModelInfos)
            {
                _projectSettingsModelRepo.Add(modelInfo, null);
            }

            // Devices with an extended parameter always end up with an AlgorithmPropertiesModel;
            // one is added only if none of that type exists yet.
            if (deviceDescription.HasExtendedDevParameter)
            {
                _projectSettingsModelRepo.AddIfNotExistByType(new AlgorithmPropertiesModel());
            }

            // Device extension models are announced in one event, and only when at least one was
            // restored.
            var deviceExtensionModels = restoredModelInfos.OfType<DeviceExtensionModel>().ToList();
            if (deviceExtensionModels.Count > 0)
            {
                DomainEvents.RaiseWithDeferredCreation(() =>
                    new DeviceExtensionModelsAddedToProjectEvent(deviceExtensionModels));
            }
        }

        /// <summary>
        /// A null list means there are no references. Each reference is attached to the descriptor
        /// of its binding variable, and a binding id with no descriptor throws.
        /// </summary>
        private void RestoreExternalVariableReferences(
            IEnumerable<BaseExternalVariableReferenceStoreModel>? storeModels, IVariableManager variableManager)
        {
            if (storeModels is null)
            {
                return;
            }

            var translator = new VariableReferenceTranslator(_projectSettingsModelRepo,
                new RemoteVariableModelRepository(_projectSettingsModelRepo),
                new RemoteSlaveDeviceRepository(_projectSettingsModelRepo));
            foreach (var storeModel in storeModels)
            {
                (variableManager.GetVariableDescriptor(storeModel.BindingVariableUniqueId)
                 ?? throw new InvalidOperationException()).AddVariableReference(translator.From(storeModel));
            }
        }

        /// <summary>
        /// The serializer reads the modificators back through a UniqueIdModificatorSerializer built
        /// over the project store model.
        /// </summary>
        private void RestoreVariableUniqueIdModificators(ProjectDocumentStoreModel projectDocumentStoreModel)
        {
            _variableUniqueIdModificatorSerializer.Deserialize(
                new UniqueIdModificatorSerializer(projectDocumentStoreModel));
        }

        /// <summary>
        /// Any connector store model other than the simple and feedback kinds throws
        /// NotSupportedException.
        /// </summary>
        internal static ConnectorStoreModel GetConnectorStoreModel(BaseConnectorStoreModel storeModel)
        {
            return storeModel switch
            {
                SimpleConnectorStoreModel simpleConnectorStoreModel => simpleConnectorStoreModel.ConnectorModel,
                FeedBackConnectorStoreModel feedBackConnectorStoreModel => feedBackConnectorStoreModel.ConnectorModel,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Numbering restarts at zero on each call and uses the invariant culture. Three unnamed
        /// elements become "0", "1" and "2", even if another node already carries one of those
        /// names.
        /// </summary>
        internal static void CorrectElementNames(IEnumerable<INDiagramElement> elements)
        {
            uint i = 0;
            foreach (var element in elements)
            {
                element.Name = (i++).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
