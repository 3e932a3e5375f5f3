/*
 * Turns a selection of diagram nodes into the contents of a macro. It clones the variables used by
 * the selection into the macro, pastes shifted clones of the selected shapes and their internal
 * connectors, and moves block references and variable bindings onto the clones. It then adds macro
 * inputs and outputs for connections that cross the selection edge and for variables shared with
 * the rest of the document. The steps share state, and each one checks what the previous step left
 * behind: AddVariables creates the variable maps that PasteNodes and RestoreElementLinks need,
 * PasteNodes fills the id map that later steps use to find clones, and GetResultAsync needs the
 * external-connection dictionaries from AddVariables and CreateInputsOutputs. The commands it
 * returns remove the selection from the owner document and relink the new macro's inputs and
 * outputs there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    /// <summary>
    /// Билдер команд для создания макросов.
    /// </summary>
    public class MacroFromNodesCommandsBuilder
    {
        /// <summary>
        /// Horizontal gap between the layout columns of the macro; it is also passed on to
        /// AddExternalVariablesCommand.
        /// </summary>
        private const float XElementsMargin = 10f;
        /// <summary>
        /// Width reserved for the column of variable elements on each side of the pasted nodes.
        /// </summary>
        private const float VariableElementsBlockWidth = 50f;
        private readonly float _writeVariableBlockXCoord;
        private readonly float _nodeBlockXCoord;
        private readonly float _readVariableBlockXCoord;
        private readonly float _outputXCoord;
        /// <summary>
        /// The selected nodes; membership in this list is what decides whether an element counts as
        /// inside or outside the macro throughout the builder.
        /// </summary>
        private readonly NNodeList _nodes;
        private readonly Macro _macro;
        private readonly IInitializeElementService _initializeElementService;

        /// <summary>
        /// Хэштаблица для сопоставления уникальных идентификаторов объектов исходного документа с уникальными идентификаторами соответствующих объектов в макросе.
        /// </summary>
        private readonly Hashtable _elementMapDictionary = new Hashtable();

        private readonly IProgressHost<int> _progress;
        private readonly IVariableManager _ownerDocumentVariableManager;
        /// <summary>
        /// Holds two kinds of entries: source variable to its macro clone (from
        /// CloneVariableToMacro), and macro clone to its primed copy (from
        /// CreateAndAddAdditionalVariable). RestoreElementLinks relies on both.
        /// </summary>
        private Dictionary<BaseVariableInfo, BaseVariableInfo> _variableMapDictionary;
        /// <summary>
        /// Maps the unique id of each variable-bound macro input or output to the source document
        /// variable that it has to be linked with outside the macro.
        /// </summary>
        private Dictionary<Guid, BaseVariableInfo> _externalVariableConnectionDictionary;
        /// <summary>
        /// Maps the unique id of each macro input or output created for a crossing connection to
        /// the connector factory and external port pairs that must be reconnected to it in the
        /// owner document.
        /// </summary>
        private Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection connectedPort)>> _externalElementConnectionDictionary;
        /// <summary>
        /// Measured once, before anything is moved, and used both for the macro width and for the
        /// paste translation.
        /// </summary>
        private readonly NRectangleF _nodesBounds;

        /// <summary>
        /// Конструктор для создания экземпляра класса.
        /// </summary>
        /// <param name="nodes">
        /// Узлы документа для преобразования в макрос.
        /// </param>
        /// <param name="macro">
        /// Макрос, в котором будут создавться элементы на основе узлов документа.
        /// </param>
        /// <param name="macroInstanceService">
        /// Сервис инициализации элементов.
        /// </param>
        /// <param name="progress">
        /// Механизм вывода информации о ходе прогресса.
        /// </param>
        /// <param name="ownerDocumentVariableManager">
        /// Менеджер переменных документа.
        /// </param>
        public MacroFromNodesCommandsBuilder(NNodeList nodes, Macro macro, IInitializeElementService macroInstanceService,
            IProgressHost<int> progress, IVariableManager ownerDocumentVariableManager)
        {
            _nodes = nodes;
            _nodesBounds = _nodes.GetBounds();
            _macro = macro;
            _initializeElementService = macroInstanceService;
            _progress = progress;
            _ownerDocumentVariableManager = ownerDocumentVariableManager;
            // Column layout from left to right: write-variable elements, pasted nodes,
            // read-variable elements, outputs. With selection width 200: node column at
            // 40+50+10=100, read column at 100+200+10+50-10=350, output column at 350+10+10=370.
            _writeVariableBlockXCoord = 40;
            _nodeBlockXCoord = _writeVariableBlockXCoord + VariableElementsBlockWidth + XElementsMargin;
            _readVariableBlockXCoord = _nodeBlockXCoord + _nodesBounds.Width + XElementsMargin +
                                       VariableElementsBlockWidth - XElementsMargin;
            _outputXCoord = _readVariableBlockXCoord + XElementsMargin + XElementsMargin;
            // Leaves 30 units after the output column, so the example above gives a macro width of
            // 400.
            _macro.Width = _outputXCoord + 30;
        }

        /// <summary>
        /// Добавляет входы и выходы для переменных в макросе.
        /// </summary>
        /// <returns>
        /// Текущий экземпляр билдера макросов.
        /// </returns>
        internal MacroFromNodesCommandsBuilder AddVariables()
        {
            // The variable maps are created only here, so a second call, or a call after they were
            // set, is refused.
            if (_variableMapDictionary != null || _externalVariableConnectionDictionary != null)
            {
                throw new InvalidOperationException();
            }

            _variableMapDictionary = new Dictionary<BaseVariableInfo, BaseVariableInfo>();
            _externalVariableConnectionDictionary = new Dictionary<Guid, BaseVariableInfo>();
            // Returned list keeps array elements directly after their parent array, so the array's
            // input is created before its elements ask IsInputForArrayNotCreated.
            IReadOnlyList<BaseVariableInfo> variables = GetVariablesFromSelectedNodes();
            _progress.Reset(Properties.Resources.VariableCreation, variables.Count);
            foreach (BaseVariableInfo variable in variables)
            {
                _progress.Report(_progress.Value + 1);
                // Every selected variable gets a macro clone, even when no input or output is
                // created for it, because RestoreElementLinks later looks every bound variable up
                // in the map.
                BaseVariableInfo macroVariable = AddVariableClone(variable);
                IReadOnlyList<Element> readElements = GetReadElements(variable);
                // For an array element the read elements include the parent array's readers, and
                // for an array they include the readers of its elements.
                bool hasReadElementFromSelectedNodes = readElements.Any(_nodes.Contains);
                bool hasWriteElement = HasWritingElement(variable);
                // Read inside the selection and written nowhere in it: the value has to come from
                // outside, so an input is created unless an array-element value is already covered
                // by a READ of its parent array.
                if (hasReadElementFromSelectedNodes && !hasWriteElement)
                {
                    if (ShouldCreateOnlyInput(variable))
                    {
                        CreateInput(macroVariable, macroVariable.NameVariable, variable);
                    }

                    continue;
                }

                // Written inside the selection and read nowhere in it: the value only leaves the
                // macro, so a single output is created.
                if (hasWriteElement && !hasReadElementFromSelectedNodes)
                {
                    CreateOutput(macroVariable, macroVariable.NameVariable, variable);
                    continue;
                }

                // The remaining cases are variables both written and read inside the selection, or
                // neither; inputs and outputs are added only when the variable, a sibling array
                // element or its parent array is referenced from outside the document.
                bool externalReferencesExist = HasExternalReferences(variable) ||
                                               HasRelatedElementsWithExternalReferences(variable, variables);
                if (externalReferencesExist)
                {
                    if (ShouldCreateInput(variable))
                    {
                        CreateInputConnectionInCaseOfExternalReferences(variable, macroVariable);
                    }

                    if (ShouldCreateOutput(variable))
                    {
                        CreateOutputConnectionInCaseOfExternalReferences(variable, macroVariable);
                    }
                }

                // Covers readers outside the selection when no outside reference exists, exporting
                // the written value through an output.
                if (HasExternalReadElement(variable, readElements) && !externalReferencesExist)
                {
                    CreateOutput(macroVariable, macroVariable.NameVariable, variable);
                }
            }

            return this;
        }

        /// <summary>
        /// Вставляет выбранные узлы в макрос.
        /// </summary>
        /// <returns>
        /// Задача на выполнение вставки.
        /// </returns>
        public async Task<MacroFromNodesCommandsBuilder> PasteNodes()
        {
            // Pasting needs the variable maps from AddVariables and may run only once, since the
            // id map must start empty.
            if (_elementMapDictionary == null || _variableMapDictionary == null || _elementMapDictionary.Count > 0)
            {
                throw new InvalidOperationException();
            }

            // Moves the selection's top-left corner to the node column at y 0; bounds at (300,
            // 120) give a translation of (-200, -120).
            float xTranslation = _nodeBlockXCoord - _nodesBounds.X;
            float yTranslation = -_nodesBounds.Y;
            List<NShape> shapes = _nodes.OfType<NShape>().ToList();
            List<Connector> connectors = _nodes.GetInternalConnectors().OfType<Connector>().ToList();
            _progress.Reset(Properties.Resources.CopyingElementsToMacro, shapes.Count + connectors.Count);
            foreach (NShape shape in shapes)
            {
                _progress.Report(_progress.Value + 1);
                // Cloning records original id to clone id in the map, and the later lookups of
                // ports by id (GetMappedPort) show port ids are recorded too.
                NShape shapeClone = (NShape)shape.CloneWithNewUniqueId(_elementMapDictionary);
                shapeClone.Translate(xTranslation, yTranslation);
                _macro.ActiveLayer.AddChild(shapeClone);
                // Ids of all selected shapes; links from a clone to anything outside this list are
                // dropped.
                List<Guid> selectedGuids = shapes.Select(item => item.UniqueId).ToList();
                if (shapeClone is Element cloneOfElement)
                {
                    // Remaining links still point at original elements; RestoreElementLinks swaps
                    // them for clones.
                    cloneOfElement.UnlinkFromAllElementsExcept(selectedGuids);
                    await cloneOfElement.OnInsertedElement(_initializeElementService);
                }
            }

            // Connectors are cloned after all shapes, because reattaching their plugs needs the
            // cloned ports to exist already in the macro layer.
            foreach (Connector connector in connectors)
            {
                _progress.Report(_progress.Value + 1);
                Connector connectorClone = (Connector)connector.CloneWithNewUniqueId(_elementMapDictionary);
                connectorClone.Translate(xTranslation, yTranslation);
                _macro.ActiveLayer.AddChild(connectorClone);
                // The clone still refers to the original ports, so its plugs are moved to the
                // matching cloned ports.
                MapConnectorPlugs(connector, connectorClone, _elementMapDictionary, _macro.ActiveLayer);
            }

            return this;
        }

        /// <summary>
        /// Восстанавливает связи,производя подстановку новых объектов в макросе вместо старых во всех местах, где используются старые объекты
        /// </summary>
        /// <returns>
        /// Текущий экземпляр билдера макросов.
        /// </returns>
        public MacroFromNodesCommandsBuilder RestoreElementLinks()
        {
            if (_variableMapDictionary == null)
            {
                throw new InvalidOperationException();
            }

            // These blocks are clones; their links still point at original elements, which are
            // mapped to clones next.
            List<ElementBlock> macroBlocks = _macro.ActiveLayer.Nodes.OfType<ElementBlock>().ToList();
            List<ElementVariable> elementVariables = _nodes.OfType<ElementVariable>().ToList();
            _progress.Reset(Properties.Resources.RestoreLinks, macroBlocks.Count + elementVariables.Count);
            foreach (ElementBlock macroBlock in macroBlocks)
            {
                _progress.Report(_progress.Value + 1);
                // GetMappedElement throws InvalidOperationException if a linked element was not
                // pasted; links outside the selection were already removed in PasteNodes.
                List<Element> linkedElements = macroBlock.GetLinkedElements().Select(GetMappedElement).ToList();
                macroBlock.UnlinkFromAllElements();
                var elementsToProcess = linkedElements.OfType<ElementLoadFB>();
                foreach (ElementLoadFB elementLoadFB in elementsToProcess)
                {
                    // Only this property type can hold the block reference, so any other kind is
                    // rejected.
                    if (!(elementLoadFB.Property is ElementLoadFB.PropertyElementLoadFB property))
                    {
                        throw new InvalidOperationException();
                    }

                    elementLoadFB.UnlinkFromAllElements();
                    // Each linked load element now refers to the cloned block instead of the
                    // original one.
                    property.ReferenceToElement = macroBlock;
                }
            }

            foreach (ElementVariable elementVariable in elementVariables)
            {
                _progress.Report(_progress.Value + 1);
                ElementVariable elementVariableClone = GetMappedElement(elementVariable);
                // First bound descriptor that is not the empty placeholder; elements with only the
                // placeholder keep their binding.
                BaseVariableInfo variable =
                    elementVariable.GetVariableDescriptors().FirstOrDefault(v => !v.Equals(EmptyVariableInfo.Instance)) as
                        BaseVariableInfo;
                if (variable != null)
                {
                    // Every descriptor of a selected node was cloned in AddVariables, so the
                    // indexer finds it; a missing entry would throw KeyNotFoundException.
                    BaseVariableInfo macroVariable = _variableMapDictionary[variable];
                    // The second lookup finds the primed copy registered by
                    // CreateAndAddAdditionalVariable under the macro variable, and only elements
                    // chosen by ShouldReplaceVariableInElement are moved onto it.
                    if (ShouldReplaceVariableInElement(elementVariableClone, variable)
                        && _variableMapDictionary.TryGetValue(macroVariable, out BaseVariableInfo macroArray))
                    {
                        macroVariable = macroArray;
                    }

                    elementVariableClone.UnlinkFromAllElements();
                    elementVariableClone.SetVariableDescriptor(string.Empty, macroVariable);
                }
            }

            return this;

            // Plain variables: only elements whose exact type is ElementVariable are switched to
            // the copy. Array elements: if the parent array's writer is outside the selection only
            // ElementVarSTORE elements switch, otherwise exact ElementVariable ones.
            bool ShouldReplaceVariableInElement(ElementVariable element, BaseVariableInfo sourceVariable)
            {
                if (!(sourceVariable is ArrayElementVariableInfo sourceElement))
                {
                    return element.GetType() == typeof(ElementVariable);
                }
                
                return !ContainsWritingElementInSelectedNodes(sourceElement.Parent) 
                    ? element is ElementVarSTORE
                    : element.GetType() == typeof(ElementVariable);
            }
        }

        /// <summary>
        /// Создаёт входы и выхода на боковых панелях макрса.
        /// </summary>
        /// <returns>
        /// Текущий экземпляр билдера макросов.
        /// </returns>
        public MacroFromNodesCommandsBuilder CreateInputsOutputs()
        {
            // May run only once, since it creates the element connection dictionary.
            if (_externalElementConnectionDictionary != null || _elementMapDictionary == null)
            {
                throw new InvalidOperationException();
            }

            _externalElementConnectionDictionary =
                new Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection connectedPort)>>();
            // Materialized once so the lazy scan runs a single time for both groupings.
            List<(ConnectionPoint inner, ConnectionPoint external, NRoutableConnector connector)>
                connectionsDataList = GetExternalConnectionsData(_nodes).ToList();
            // One macro input per external source port and connector kind; a source feeding three
            // inner ports gives one input wired to all three.
            var inputConnectionData = connectionsDataList
                .Where(item => item.inner.IsInputConnectionPoint())
                .GroupBy(item => (connectorFactory: item.connector.GetConnectorFactory(),
                    externalPort: item.external.GetConnection())).ToList();
            // One macro output per inner source port, however many outside ports it feeds.
            var outputConnectionData = connectionsDataList
                .Where(item => !item.inner.IsInputConnectionPoint())
                .GroupBy(item => (item.inner.ConnectionElement, item.inner.ConnectionPortId)).ToList();
            // Progress counts groups, that is, the number of inputs and outputs created here.
            _progress.Reset(Properties.Resources.InputOutputCreation, inputConnectionData.Count + outputConnectionData.Count);
            CreateInputElements(inputConnectionData, _progress);
            CreateOutputElements(outputConnectionData, _progress);
            return this;
        }

        /// <summary>
        /// Возвращает команды для инициализации элементов созданного макроса.
        /// </summary>
        /// <returns>
        /// Команды для инициализации созданных элементов макроса и связанных действий.
        /// </returns>
        public async Task<ICollection<IReplaceLogicWithMacroCommand>> GetResultAsync()
        {
            // Both dictionaries exist only after AddVariables and CreateInputsOutputs have run.
            if (_externalElementConnectionDictionary == null || _externalVariableConnectionDictionary == null)
            {
                throw new InvalidOperationException();
            }

            await InitializeMacroElements(_progress, _initializeElementService);
            // The commands run in this order: remove the selection, place and link the
            // variable-bound ports using the same margin, then restore the connections recorded by
            // CreateInputsOutputs.
            return new IReplaceLogicWithMacroCommand[]
            {
                new RemoveNodesCommand(_nodes),
                new AddExternalVariablesCommand(_externalVariableConnectionDictionary, XElementsMargin),
                new RestoreExternalConnectionsCommand(_externalElementConnectionDictionary)
            };
        }

        /// <summary>
        /// Инициализирует элементы созданного макроса с использованием указанного сервиса инициализации.
        /// </summary>
        /// <param name="progress">
        /// Механизм вывода информации о ходе прогресса.
        /// </param>
        /// <param name="service">
        /// Сервис инициализации элементов.
        /// </param>
        /// <returns>Задача на выполнение инициализации элементов макроса.</returns>
        public async Task InitializeMacroElements(IProgressHost<int> progress, IInitializeElementService service)
        {
            // Nested macro elements of the selection need their clones initialized and given the
            // original's properties.
            List<ElementMacro> reflectionElements = _nodes.OfType<ElementMacro>().ToList();
            progress.Reset(Properties.Resources.ElementInitialization, reflectionElements.Count);
            foreach (ElementMacro macroElement in reflectionElements)
            {
                progress.Report(progress.Value + 1);
                // The clone id comes from the map filled by PasteNodes, so this only works after
                // pasting.
                Guid newId = (Guid)_elementMapDictionary[macroElement.UniqueId];
                ElementMacro newElement = (ElementMacro)_macro.ActiveLayer.GetChildFromUniqueId(newId);
                await newElement.OnInsertedElement(service);
                // Properties are copied after the insert handler has run, so the copied values are
                // the last ones written.
                newElement.CopyProperties(macroElement);
            }
        }

        /// <summary>
        /// Lazily yields each link from a port of a selected element to a port whose owning element
        /// is not selected, with both ends and the connector joining them.
        /// </summary>
        private static IEnumerable<(ConnectionPoint inner, ConnectionPoint external, NRoutableConnector connector)>
            GetExternalConnectionsData(NNodeList nodes)
        {
            // Sorting by Y then X makes inputs and outputs appear in the macro in the
            // top-to-bottom order of their elements.
            foreach (Element element in
                nodes.OfType<Element>().OrderBy(item => item.Location.Y).ThenBy(item => item.Location.X))
            {
                foreach (PortConnection innerPort in element.Ports.Nodes.OfType<PortConnection>())
                {
                    foreach (PortConnection externalPort in innerPort.GetConnectedPort())
                    {
                        // A port's grandparent is its owning element; connected ports whose owner
                        // is not an Element are skipped.
                        if (externalPort.ParentNode.ParentNode is Element externalElement
                            && !nodes.Contains(externalElement))
                        {
                            yield return (new ConnectionPoint(element, innerPort.UniqueId),
                                    new ConnectionPoint(externalElement, externalPort.UniqueId),
                                    innerPort.GetConnector(externalPort));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each group becomes one macro input typed from the external source and wired to all the
        /// cloned inner ports it fed.
        /// </summary>
        private void CreateInputElements(IEnumerable<IGrouping<(IConnectorFactory connectorFactory,PortConnection externalPort),
                (ConnectionPoint inner, ConnectionPoint external, NRoutableConnector connector)>> inputConnectionData, 
            IProgressHost<int> progress)
        {
            foreach (var inputConnection in inputConnectionData)
            {
                progress.Report(progress.Value + 1);
                // A fresh visited set per call keeps the search for a typed port from looping on
                // cycles.
                PortDataType inputType = GetTypedPort(inputConnection.Key.externalPort, new HashSet<Element>()).TypeLine;
                // Gives null when the source is not a variable container or has no descriptors,
                // and AddInput then keeps its default name.
                string inputTitle = GetTitleFromConnectedShape(inputConnection.Key.externalPort.Shape);
                MacroInput input = AddInput(inputType, inputTitle);
                var macroPort = input.Ports.Nodes.OfType<PortConnection>().First();
                // Only the group key is stored, because every connection in the group shares the
                // same external port and connector factory.
                _externalElementConnectionDictionary[input.UniqueId] = new[] { inputConnection.Key };
                foreach ((ConnectionPoint inner, ConnectionPoint external, NRoutableConnector connector)
                    in inputConnection)
                {
                    // Both the element and the port are looked up through the id map to reach
                    // their cloned counterparts.
                    Element connectedElement = GetMappedElement(inner.ConnectionElement);
                    Guid connectedPortId = (Guid)_elementMapDictionary[inner.ConnectionPortId];
                    PortConnection internalPort =
                        (PortConnection)connectedElement.Ports.GetChildFromUniqueId(connectedPortId);
                    _macro.Connect(macroPort, internalPort, Connector.Factory);
                }
            }

            // A macro that got no input here nor from AddVariables receives a single BOOL input.
            if (!_macro.ActiveLayer.Nodes.OfType<MacroInput>().Any())
            {
                AddInput(new PrimitivePortDataType(Jalmenex.ProgrammableRelay.VariableType.BOOL));
            }
        }

        /// <summary>
        /// Each group becomes one macro output wired from the cloned inner port, remembering all
        /// external destinations for relinking.
        /// </summary>
        private void CreateOutputElements(IEnumerable<IGrouping<(Element ConnectionElement,Guid ConnectionPortId),
                (ConnectionPoint inner, ConnectionPoint external, NRoutableConnector connector)>> outputConnectionData, 
            IProgressHost<int> progress)
        {
            foreach (var outputConnection in outputConnectionData)
            {
                progress.Report(progress.Value + 1);
                Element connectedElement = GetMappedElement(outputConnection.Key.ConnectionElement);
                Guid connectedPortId = (Guid)_elementMapDictionary[outputConnection.Key.ConnectionPortId];
                PortConnection internalPort =
                    (PortConnection)connectedElement.Ports.GetChildFromUniqueId(connectedPortId);
                // Only destinations that hold variables can give the output a name.
                var destinations = outputConnection
                    .Select(item => item.external.ConnectionElement)
                    .Where(item => item is IVariableDescriptorContainer).ToList();
                // A name is taken only when exactly one such destination exists; with none or
                // several the output keeps its default name.
                string outputTitle =
                    destinations.Count == 1 ? GetTitleFromConnectedShape(destinations.First()) : null;
                // The output type comes from the inner port, followed through untyped blocks by
                // GetTypedPort.
                MacroOutput output = AddOutput(GetTypedPort(outputConnection.First().inner.GetConnection(), new HashSet<Element>()).TypeLine, outputTitle);
                // Moved to the output column while keeping the vertical position given by the
                // factory.
                output.Location = new NPointF(_outputXCoord, output.Location.Y);
                // One (factory, port) pair is kept per connection in the group, so each outside
                // destination is reconnected.
                _externalElementConnectionDictionary[output.UniqueId] =
                    outputConnection.Select(tuple =>
                        (tuple.connector.GetConnectorFactory(), tuple.external.GetConnection()));
                _macro.Connect(internalPort,
                    output.Ports.Nodes.OfType<PortConnection>().First(), Connector.Factory);
            }

            // A macro that got no output receives a single BOOL output, also placed in the output
            // column.
            if (!_macro.ActiveLayer.Nodes.OfType<MacroOutput>().Any())
            {
                MacroOutput output = AddOutput(new PrimitivePortDataType(Jalmenex.ProgrammableRelay.VariableType.BOOL));
                output.Location = new NPointF(_outputXCoord, output.Location.Y);
            }
        }

        /// <summary>
        /// The port whose type the output port carries once the scheme compiles: the port itself
        /// when it has a type, else the first typed output that reaches an untyped input of its block.
        /// </summary>
        private static PortConnection GetTypedPort(PortConnection port, ISet<Element> visited)
        {
            // Stops at a typed port, or at a block already visited, returning the port itself.
            if (!port.IsUnknowPort || !visited.Add(port.Element))
            {
                return port;
            }

            // Example: an untyped output of a generic block whose untyped input is fed by a BOOL
            // output returns that BOOL port; if no typed port is found, the starting port is
            // returned.
            return port.Element.PortConnections.Where(item => item.TypePort == PortType.Input && item.IsUnknowPort)
                .SelectMany(item => item.GetConnectedPort())
                .Select(item => GetTypedPort(item, visited))
                .FirstOrDefault(item => !item.IsUnknowPort) ?? port;
        }

        private static string GetTitleFromConnectedShape(INNode shape)
        {
            // Uses only the first descriptor's name; null when there is none.
            return (shape as IVariableDescriptorContainer)?.GetVariableDescriptors().FirstOrDefault()?.NameVariable;
        }

        private IReadOnlyList<BaseVariableInfo> GetVariablesFromSelectedNodes()
        {
            // Empty placeholders are dropped and a variable used by several selected nodes is kept
            // once.
            List<BaseVariableInfo> variables = _nodes.OfType<IVariableDescriptorContainer>()
                .SelectMany(c => c.GetVariableDescriptors())
                .OfType<BaseVariableInfo>().Where(item => item != EmptyVariableInfo.Instance).Distinct().ToList();
            OrderArrayElements();
            return variables;

            // Example: [a[2], x, a, a[0]] becomes [x, a, a[0], a[2]]; elements whose parent array
            // is not in the list stay where they were.
            void OrderArrayElements()
            {
                var arrayVariables = variables.OfType<ArrayVariableInfo>().ToList();
                var arrayElementVariables = variables.OfType<ArrayElementVariableInfo>()
                    .Where(item => arrayVariables.Contains(item.Parent)).ToList();
                variables = variables.Except(arrayElementVariables).ToList();
                foreach (ArrayVariableInfo arrayVariable in arrayVariables)
                {
                    var arrayElements = arrayElementVariables
                        .Where(item => item.Parent == arrayVariable)
                        .OrderBy(item => item.ElementIndex).ToList();
                    if (arrayElements.Any())
                    {
                        variables.InsertRange(variables.IndexOf(arrayVariable) + 1, arrayElements);
                    }
                }
            }
        }

        /// <summary>
        /// True when the variable's writer is selected, when an array has a selected element
        /// writer, or when an element's parent array has a selected writer.
        /// </summary>
        private bool HasWritingElement(BaseVariableInfo variable)
        {
            return ContainsWritingElementInSelectedNodes(variable)
                   || variable is ArrayVariableInfo variableArray && variableArray.WritingArrayElements.Any(item => _nodes.Contains(item))
                   || variable is ArrayElementVariableInfo variableElement && ContainsWritingElementInSelectedNodes(variableElement.Parent);
        }

        /// <summary>
        /// A variable with no writer counts as not written in the selection.
        /// </summary>
        private bool ContainsWritingElementInSelectedNodes(BaseVariableInfo variableInfo)
        {
            return variableInfo.WritingElement != null && _nodes.Contains(variableInfo.WritingElement);
        }

        private bool ContainsReadingElementInSelectedNodes(BaseVariableInfo variableInfo)
        {
            return variableInfo.GetReadVariables().Any(_nodes.Contains);
        }

        /// <summary>
        /// Arrays and array elements count only references marked external; other variables count
        /// any reference not coming from the document.
        /// </summary>
        private static bool HasExternalReferences(BaseVariableInfo variableInfo)
        {
            return variableInfo is ArrayVariableInfo arrayInfo
                ? arrayInfo.GetElementsReferences().Any(r => r.IsExternal())
                : variableInfo is ArrayElementVariableInfo elementInfo
                    ? elementInfo.GetReferences().Any(r => r.IsExternal())
                    : variableInfo.GetReferences().Any(r => !(r is VariableReferenceFromDocument));
        }

        /// <summary>
        /// Only array elements qualify: true when a listed sibling element, or the parent array if
        /// it is listed, has external references.
        /// </summary>
        private static bool HasRelatedElementsWithExternalReferences(BaseVariableInfo variableInfo,
            IReadOnlyList<BaseVariableInfo> variables)
        {
            return variableInfo is ArrayElementVariableInfo arrayElement
                && (variables.OfType<ArrayElementVariableInfo>()
                    .Where(item => item.ParentUniqueId == arrayElement.ParentUniqueId).Any(HasExternalReferences)
                || variables.Any(item => item.Equals(arrayElement.Parent) && HasExternalReferences(item)));
        }

        /// <summary>
        /// Union removes duplicates when an element reads both the array and one of its elements.
        /// </summary>
        private static IReadOnlyList<Element> GetReadElements(BaseVariableInfo variable)
        {
            return variable is ArrayElementVariableInfo varElement
                ? variable.GetReadVariables().Union(varElement.Parent.GetReadVariables()).ToList()
                : variable is ArrayVariableInfo varArray
                    ? variable.GetReadVariables()
                        .Union(varArray.GetElementsWithReferences().SelectMany(element => element.GetReadVariables())).ToList()
                    : variable.GetReadVariables().ToList();
        }

        /// <summary>
        /// For an array element written inside the selection every reader counts; otherwise the
        /// parent's readers are excluded. For an array, readers count only when its writer is
        /// selected.
        /// </summary>
        private bool HasExternalReadElement(BaseVariableInfo variable, IReadOnlyList<Element> readElements)
        {
            return (variable is ArrayElementVariableInfo arrayElement
                    ? ContainsWritingElementInSelectedNodes(arrayElement)
                        ? readElements.Any(item => !_nodes.Contains(item))
                        : readElements.Except(arrayElement.Parent.GetReadVariables()) .Any(item => !_nodes.Contains(item))
                    : variable is ArrayVariableInfo
                        ? ContainsWritingElementInSelectedNodes(variable)
                          && readElements.Any(item => !_nodes.Contains(item))
                        : readElements.Any(item => !_nodes.Contains(item)));
        }

        /// <summary>
        /// Chooses the cloning path by variable kind; both array paths reuse an existing clone of
        /// the array.
        /// </summary>
        private BaseVariableInfo AddVariableClone(BaseVariableInfo variable)
        {
            return variable is ArrayVariableInfo arrayVariable
                ? CloneArrayVariable(arrayVariable)
                : variable is ArrayElementVariableInfo arrayElement
                    ? CloneArrayElementVariable(arrayElement)
                    : ClonePrimitiveVariable(variable);
        }

        private BaseVariableInfo ClonePrimitiveVariable(BaseVariableInfo variable)
        {
            return CloneVariableToMacro(variable);
        }

        /// <summary>
        /// An array can be reached twice, directly and through one of its elements, so an existing
        /// clone is returned instead of cloning again.
        /// </summary>
        private BaseVariableInfo CloneArrayVariable(ArrayVariableInfo variable)
        {
            if (_variableMapDictionary.TryGetValue(variable, out BaseVariableInfo variableClone))
            {
                return variableClone;
            }

            var macroVariable = CloneVariableToMacro(variable) as ArrayVariableInfo;
            CloneArrayElementsToMacro(variable, macroVariable);
            return macroVariable;
        }

        private void CloneArrayElementsToMacro(ArrayVariableInfo variable, ArrayVariableInfo macroVariable)
        {
            // Element variables are taken from the owner document's manager by parent id, so every
            // element of the array is cloned, not only the selected ones.
            _ownerDocumentVariableManager.GetVariables(item => 
                    item is IArrayElementVariableInfo element && element.ParentUniqueId == variable.UniqueId)
                .Select(item => (ArrayElementVariableInfo)CloneVariableToMacro(item))
                .ForEach(item => item.BindToParent(macroVariable));
        }

        /// <summary>
        /// The name is copied back after cloning with a new id; the map entry is added with Add, so
        /// cloning one source variable twice throws.
        /// </summary>
        private BaseVariableInfo CloneVariableToMacro(BaseVariableInfo variable)
        {
            BaseVariableInfo clone = variable.CloneWithNewId();
            clone.NameVariable = variable.NameVariable;
            _macro.AddVariableDescriptor(clone);
            _variableMapDictionary.Add(variable, clone);
            return clone;
        }

        /// <summary>
        /// Cloning the parent array also clones all its elements, after which the matching element
        /// is found by index in the macro's variable manager.
        /// </summary>
        private BaseVariableInfo CloneArrayElementVariable(ArrayElementVariableInfo variable)
        {
            if (!_variableMapDictionary.TryGetValue(variable.Parent, out BaseVariableInfo arrayVariableClone))
            {
                arrayVariableClone = CloneArrayVariable(variable.Parent);
            }

            //The receipt of an item from a collection of an array macro, 
            //because the linking of variables and elements 
            //occurs when the original blocks are replaced with blocks from the macro.
            return _macro.ManagerInfoVariables.GetVariables(item => item is IArrayElementVariableInfo element &&
                                                                    element.ParentUniqueId ==
                                                                    arrayVariableClone.UniqueId &&
                                                                    element.ElementIndex == variable.ElementIndex)
                .First();
        }

        /// <summary>
        /// The output is tied to the macro variable inside the macro and to the source variable
        /// outside.
        /// </summary>
        private void CreateOutput(BaseVariableInfo variable, string outputName, BaseVariableInfo variableToLinkWith)
        {
            MacroOutput macroOut = CreateOutputVariableConnection(variable, outputName);
            _externalVariableConnectionDictionary.Add(macroOut.UniqueId, variableToLinkWith);
        }

        /// <summary>
        /// False only for an array element whose parent array is read by a selected READ element,
        /// because the array input already supplies it.
        /// </summary>
        private bool ShouldCreateOnlyInput(BaseVariableInfo variable)
        {
            return !(variable is ArrayElementVariableInfo variableElement)
                   || !IsVariableReadingElementSelected(variableElement.Parent);
        }

        /// <summary>
        /// Matches by unique id the descriptors of selected elements of type READ.
        /// </summary>
        private bool IsVariableReadingElementSelected(BaseVariableInfo variableInfo)
        {
            return _nodes.OfType<ElementVariable>().Any(element => element.TypeFB == Jalmenex.ProgrammableRelay.FB.READ &&
                                                                   element.GetVariableDescriptors().Any(
                                                                       item => item.UniqueId ==
                                                                               variableInfo.UniqueId));
        }

        /// <summary>
        /// Arrays need a selected reader; array elements need no input already made for their
        /// parent; other variables always qualify.
        /// </summary>
        private bool ShouldCreateInput(BaseVariableInfo variable)
        {
            return variable is ArrayVariableInfo variableArray ? ContainsReadingElementInSelectedNodes(variableArray) :
                variable is ArrayElementVariableInfo variableElement ? IsInputForArrayNotCreated(variableElement.Parent) 
                : true;
        }

        private bool IsInputForArrayNotCreated(ArrayVariableInfo arrayVariable)
        {
            // Inputs made by AddVariables are all registered, so the lookup succeeds while this
            // runs; with no inputs at all the result is true.
            return _macro.ActiveLayer.Nodes.OfType<MacroInput>().All(item => _externalVariableConnectionDictionary[item.UniqueId] != arrayVariable);
        }

        private void CreateInputConnectionInCaseOfExternalReferences(BaseVariableInfo sourceVariable,
            BaseVariableInfo macroVariable)
        {
            // An array not written inside the selection, or an element of one, gets an input bound
            // directly to its macro clone.
            if (macroVariable is ArrayVariableInfo && !ContainsWritingElementInSelectedNodes(sourceVariable))
            {
                CreateInput(macroVariable, macroVariable.NameVariable, sourceVariable);
            }
            else if (sourceVariable is ArrayElementVariableInfo sourceElement &&
                     !ContainsWritingElementInSelectedNodes(sourceElement.Parent))
            {
                CreateInput(macroVariable, macroVariable.NameVariable, sourceVariable);
            }
            else
            {
                // Otherwise the input writes into a primed copy, and RestoreElementLinks moves the
                // elements chosen by ShouldReplaceVariableInElement onto that copy.
                BaseVariableInfo additionalVariable = CreateAndAddAdditionalVariable(macroVariable);
                CreateInput(additionalVariable, macroVariable.NameVariable, sourceVariable);
            }
        }

        /// <summary>
        /// The input is tied to the given macro variable inside and to the source variable outside.
        /// </summary>
        private void CreateInput(BaseVariableInfo variable, string inputName, BaseVariableInfo variableToLinkWith)
        {
            MacroInput macroIn = CreateInputVariableConnection(variable, inputName);
            _externalVariableConnectionDictionary.Add(macroIn.UniqueId, variableToLinkWith);
        }

        /// <summary>
        /// An output is needed only when the variable's writer is in the selection.
        /// </summary>
        private bool ShouldCreateOutput(BaseVariableInfo variable)
        {
            return ContainsWritingElementInSelectedNodes(variable);
        }

        private void CreateOutputConnectionInCaseOfExternalReferences(BaseVariableInfo sourceVariable,
            BaseVariableInfo macroVariable)
        {
            if (!(sourceVariable is ArrayElementVariableInfo variableElement))
            {
                CreateOutput(macroVariable, macroVariable.NameVariable, sourceVariable);
                return;
            }

            // An element of an array written outside the selection exports through a primed copy;
            // the input path uses a copy only in the opposite case, so one variable never gets two
            // copies.
            if (!ContainsWritingElementInSelectedNodes(variableElement.Parent))
            {
                BaseVariableInfo additionalVariable = CreateAndAddAdditionalVariable(macroVariable);
                CreateOutput(additionalVariable, macroVariable.NameVariable, sourceVariable);
                return;
            }

            CreateOutput(macroVariable, macroVariable.NameVariable, sourceVariable);
        }

        /// <summary>
        /// Создаёт и добавляет в макрос новую переменную для макросной копии переменной-массива
        /// </summary>
        /// /// <param name="macroVariable">
        /// Клон используемой переменной-массива
        /// </param>
        /// <returns>
        /// Переменная-массив
        /// </returns>
        private BaseVariableInfo CreateAndAddAdditionalVariable(BaseVariableInfo macroVariable)
        {
            // Array elements become a plain variable of the same type; "a[3]" becomes "a{3}'".
            // Other variables are cloned whole and named with a trailing apostrophe, so "x"
            // becomes "x'".
            BaseVariableInfo newVariable = macroVariable is ArrayElementVariableInfo
                ? new VariableInfo(macroVariable.TypeVariable)
                {
                    NameVariable = macroVariable.NameVariable.Replace('[', '{').Replace(']', '}') + "'",
                    Comment = macroVariable.Comment,
                    IsRetain = macroVariable.IsRetain,
                    DefaultValue = (ValuePropertyEx)macroVariable.DefaultValue.Clone(),
                    OwnerUniqueId = macroVariable.OwnerUniqueId
                }
                : macroVariable.CloneWithNewId();
            if (macroVariable is ArrayElementVariableInfo == false)
            {
                newVariable.NameVariable = macroVariable.NameVariable + "'";
            }

            _macro.AddVariableDescriptor(newVariable);
            // This entry lets RestoreElementLinks find the copy from the macro variable; a second
            // copy for the same variable would make Add throw.
            _variableMapDictionary.Add(macroVariable, newVariable);
            var additionalArray = newVariable as ArrayVariableInfo;
            if (additionalArray != null)
            {
                // A copied array gets its own clones of the macro array's elements, bound to the
                // copy.
                _macro.ManagerInfoVariables.GetVariables(null)
                    .OfType<ArrayElementVariableInfo>()
                    .Where(item => item.Parent.UniqueId == macroVariable.UniqueId).ToList()
                    .Select(arrayElement => (ArrayElementVariableInfo)CloneVariableToMacro(arrayElement))
                    .ForEach(elementClone => elementClone.BindToParent(additionalArray));
            }

            return newVariable;
        }

        private MacroInput CreateInputVariableConnection(BaseVariableInfo variable, string nameVariable)
        {
            MacroInput input = AddInput(variable.AcceptablePortType, nameVariable);
            // The variable element sits in the write column, 2.5 units below the input's top.
            var elementLocation = new NPointF(_writeVariableBlockXCoord, input.Location.Y + 2.5f);
            Element element = VariableElementFactory.Instance.CreateVariableElement(variable, true, elementLocation);
            _macro.ActiveLayer.AddChild(element);
            element.OnInsertedElement(_initializeElementService);
            _macro.Connect(input.Ports.Nodes.OfType<PortConnection>().First(), element.Ports.Nodes.OfType<PortConnection>().First(),
                Connector.Factory);
            return input;
        }

        /// <summary>
        /// Mirror of the input case: a variable element in the read column feeding an output in the
        /// output column.
        /// </summary>
        private MacroOutput CreateOutputVariableConnection(BaseVariableInfo variable, string nameVariable)
        {
            MacroOutput output = AddOutput(variable.AcceptablePortType, nameVariable);
            var elementLocation = new NPointF(_readVariableBlockXCoord, output.Location.Y + 2.5f);
            Element element = VariableElementFactory.Instance.CreateVariableElement(variable, false, elementLocation);
            _macro.ActiveLayer.AddChild(element);
            element.OnInsertedElement(_initializeElementService);
            output.Location = new NPointF(_outputXCoord, output.Location.Y);
            _macro.Connect(output.Ports.Nodes.OfType<PortConnection>().First(), element.Ports.Nodes.OfType<PortConnection>().First(),
                Connector.Factory);
            return output;
        }

        /// <summary>
        /// Finds the clone made by PasteNodes for an original element or port; throws
        /// InvalidOperationException when it was not cloned.
        /// </summary>
        private T GetMappedElement<T>(T original) where T : INUniquelyIdentifiable
        {
            if (_elementMapDictionary == null || !_elementMapDictionary.ContainsKey(original.UniqueId))
            {
                throw new InvalidOperationException();
            }

            Guid cloneId = (Guid)_elementMapDictionary[original.UniqueId];
            return (T)_macro.ActiveLayer.GetChildFromUniqueId(cloneId);
        }

        /// <summary>
        /// Plugs the cloned connector into the cloned ports that match the original connector's
        /// ends.
        /// </summary>
        private static void MapConnectorPlugs(Connector connector, Connector clone, IDictionary mapTable, INElementContainer container)
        {
            PortConnection inputPort = GetMappedPort(connector.GetInputPort(), mapTable, container);
            PortConnection outputPort = GetMappedPort(connector.GetOutputPort(), mapTable, container);
            clone.ConnectTo(inputPort, outputPort);
        }

        private static PortConnection GetMappedPort(PortConnection connection, IDictionary mapTable, INElementContainer container)
        {
            // The element is found through the port's grandparent, then the port is matched by its
            // mapped id; First throws if no port matches.
            Guid parentCloneId = (Guid)mapTable[((Element)connection.ParentNode.ParentNode).UniqueId];
            return ((Element)container.GetChildFromUniqueId(parentCloneId))
                .Ports.Nodes.OfType<PortConnection>()
                .First(p => p.UniqueId.Equals(mapTable[connection.UniqueId]));
        }

        private MacroInput AddInput(PortDataType portDataType, string inputName = null)
        {
            InputsOutputsMacroFactory.AddInputOutput(_macro, true);
            // The factory appends the new node, so the last input in the layer is taken as the one
            // just added.
            var input = _macro.ActiveLayer.Nodes.OfType<MacroInput>().Last();
            var property = (MacroInput.PropertyMacroInput)input.Property;
            property.TypeInput = portDataType.DataType;
            // Array types also carry their ranges and element type into the input.
            if (portDataType is ArrayPortDataType arrayType)
            {
                property.ArrayRange = arrayType.ArrayType.Ranges;
                property.ElementType = arrayType.ArrayType.ElementType;
            }

            if (!string.IsNullOrEmpty(inputName))
            {
                property.NameInput = inputName;
            }

            return input;
        }

        /// <summary>
        /// Same as AddInput for outputs; the factory's default name stays when no name is given.
        /// </summary>
        private MacroOutput AddOutput(PortDataType portDataType, string outputName = null)
        {
            InputsOutputsMacroFactory.AddInputOutput(_macro, false);
            var output = _macro.ActiveLayer.Nodes.OfType<MacroOutput>().Last();
            var property = (MacroOutput.PropertyMacroOutput)output.Property;
            property.TypeOutput = portDataType.DataType;
            if (portDataType is ArrayPortDataType arrayType)
            {
                property.ArrayRange = arrayType.ArrayType.Ranges;
                property.ElementType = arrayType.ArrayType.ElementType;
            }

            if (!string.IsNullOrEmpty(outputName))
            {
                property.NameOutput = outputName;
            }

            return output;
        }
    }
}
