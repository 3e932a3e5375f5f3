/*
 * Turns the shapes of the drawing's active layer into an ordered element list for compilation.
 * Shapes are taken in OrderComparer order, and the walk runs depth first from each one back
 * through its input ports to the elements that drive them. An element is added to
 * data.ListElements only after everything feeding it, so the list comes out in evaluation order. A
 * DataCompiler instance carries the shared state through the recursion: handled ports, port states
 * with their temporary variables, the end-of-cycle queue and the per-type groups. Feedback
 * connectors break cycles with temporary variables and copy elements placed at the end of the
 * program. Changes to the drawing are posted back through the SynchronizationContext captured at
 * construction.
 */
using DomainTemplates;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    /// Subclasses supply how a port is followed to the next node and how the finished program is
    /// built.
    /// </summary>
    public abstract class BaseSchemeAnalyzer : BaseAnalyzer
    {
        /// <summary>
        /// Configuration elements met during the walk, each kept once; filled by
        /// CreateListComponent and exposed through GetConfigParameters.
        /// </summary>
        private readonly List<IConfigurationParameters> _configParameters;
        protected readonly DrawingDocument _projectDocument;
        protected readonly Generator _generator;
        private readonly BaseRule _analysisRule;
        /// <summary>
        /// Used to post highlighting and connector removal back to the thread that built the
        /// analyzer, since the walk may run on another thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// Resolves the node reached through a port. A default result means the port leads nowhere,
        /// and the caller then skips that input.
        /// </summary>
        protected abstract AnalysisNode GetNextElement(PortConnection portNext, DataCompiler dataCompiler);

        public abstract Task<ProgramItem> CreateProgramAsync(IAnalizeVariableService programAnalizer, Action<Element> callback = null);

        internal BaseSchemeAnalyzer(DrawingDocument projectDocument, Generator generator, BaseRule analysisRule)
        {
            _projectDocument = projectDocument;
            _generator = generator;
            _analysisRule = analysisRule ?? BaseRule.Empty;
            // Construction throws unless the current thread has a SynchronizationContext, such as
            // a WinForms UI thread.
            _syncContext = SynchronizationContext.Current ?? throw new InvalidOperationException();
            _configParameters = new List<IConfigurationParameters>();
        }

        /// <summary>
        /// Returns the live list, which is only complete after CreateListComponent has run.
        /// </summary>
        internal IEnumerable<IConfigurationParameters> GetConfigParameters()
        {
            return _configParameters;
        }

        /// <summary>
        /// Top-level pass: every shape is a root of its own walk, then the end-of-cycle queue is
        /// drained, then the queued variable inserts are committed.
        /// </summary>
        protected void CreateListComponent(ProgramCode program,
            DataCompiler data,
            CancellationToken cancellationToken,
            Action<Element> callback = null)
        {
            NNodeList documentShapes = new NNodeList(_projectDocument.ActiveLayer.Nodes.OfType<IOrderSorting>().ToArray());

            // Variable-writing elements are queued for the end of the cycle, so they are analyzed
            // only after all ordinary shapes.
            data.AddToEndOfCycle(_projectDocument.GetVariableWritingElements());

            // The sort fixes the order of the roots. The variable index counter is reset so each
            // build numbers its variables from scratch.
            documentShapes.Sort(OrderComparer.Current);
            program.ResetVariableIndexCounter();

            // Each root starts with an empty route, so circularity checks never reach across
            // separate roots.
            foreach (NShape nShape in documentShapes)
            {
                CreateListComponent(program,
                    new AnalysisNode(nShape, null),
                    new List<INNode>(),
                    data,
                    cancellationToken,
                    callback);
            }

            // The sequence is lazy, so elements queued while earlier ones are analyzed are still
            // picked up. Elements exposing any virtual variable descriptor are skipped.
            var postCycleElements = GetPostCycleElements(data)
                .Where(item => ShouldAnalyzePostCycleElement(item, data.ListElements));
            foreach (var item in postCycleElements)
            {
                CreateListComponent(program,
                    new AnalysisNode(item, null),
                    new List<INNode>(),
                    data,
                    cancellationToken,
                    callback);
            }

            // Store variables gathered by AddInsertingElementVariables during the walk are applied
            // only here, after every element is listed.
            data.CommitInsertingElementVariables();
        }

        /// <summary>
        /// An element is removed from the queue only after the consumer has processed it. The outer
        /// loop then asks again, so elements queued meanwhile come out on a later pass, and the
        /// loop ends once the queue is empty.
        /// </summary>
        private static IEnumerable<Element> GetPostCycleElements(DataCompiler data)
        {
            while (true)
            {
                var portElements = data.GetElementsFromEndOfCycle();
                if (!portElements.Any())
                {
                    break;
                }

                foreach (Element item in portElements)
                {
                    yield return item;
                    data.RemoveFromEndOfCycle(item);
                }
            }
        }

        /// <summary>
        /// Elements that do not hold variable descriptors always pass; containers pass only if none
        /// of their descriptors is virtual.
        /// </summary>
        private static bool ShouldAnalyzePostCycleElement(Element element,
            IEnumerable<IBuildingElement> analyzedElements)
        {
            if (!(element is IVariableDescriptorContainer variableElement))
            {
                return true;
            }

            return !(variableElement.GetVariableDescriptors().Cast<BaseVariableInfo>().ToList().Any(item => item.IsVirtual));
        }

        /// <summary>
        /// Recursive post-order step: it resolves the node to an element, analyzes the element's
        /// related shapes and input sources first, then appends the element itself.
        /// </summary>
        protected void CreateListComponent(
            ProgramCode program,
            in AnalysisNode analysisNode,
            ICollection<INNode> routeNodes,
            DataCompiler data,
            CancellationToken cancellationToken,
            Action<Element> callback = null)
        {
            // Checked at every node, so cancelling stops deep recursions quickly.
            cancellationToken.ThrowIfCancellationRequested();

            Element element = null;
            var handledPorts = data.HandledPorts;
            Type typeNodeModel = analysisNode.Node.GetType();

            if (typeof(Element).IsAssignableFrom(typeNodeModel))
            {
                element = analysisNode.Node as Element;
            }
            else if (typeNodeModel == typeof(FeedBackConnector))
            {
                // Feedback connector used as a start node. The element behind its output port is
                // analyzed, and the value is routed through variables instead of direct recursion,
                // which breaks the cycle.
                var connector = (FeedBackConnector)analysisNode.Node;

                PortConnection outputPort = connector.GetOutputPort();

                AnalysisNode portNext = GetNextElement(outputPort, data);
                element = portNext.Node as Element;
                PortState stateOutput = data.GetPortState(outputPort);

                PortConnection inputPort = connector.GetInputPort();
                PortState stateInput = data.GetPortState(inputPort);

                // The input port's temporary variable is created once and cached in its port
                // state. The input-side branch below reads that same cached variable, so both ends
                // share one index.
                ElementVariable variableStore = stateInput.TemporaryVariable ?? (stateInput.TemporaryVariable = data.CreateTemporaryVariableElement(inputPort.TypeLine));
                ElementVariable variableInput = variableStore;

                // Must be evaluated before GetCopyToVariableElement, which fills LoadingVariable
                // and StoreVariable on the output state.
                bool needLoad = stateOutput.LoadingVariable == null;
                // True when the output port was already visited through another path.
                bool isNotDuplicateStackValue = handledPorts.IndexOf(outputPort) >= 0;

                // Copies the output's loading variable into the input's temporary variable by
                // index.
                var elementCopyToVariableByIndex = GetCopyToVariableElement(stateOutput, outputPort.TypeLine, data, variableInput.IndexVariable);

                // On the first load, the output's store variable is attached to the element; it
                // takes effect when CommitInsertingElementVariables runs.
                if (needLoad)
                {
                    ElementVariable varStore = stateOutput.StoreVariable;
                    data.AddInsertingElementVariables(element, new[] { varStore });
                    varStore.IsNotDuplicateStackValue = !isNotDuplicateStackValue;
                }

                // The copy is linked to the element owning the input port and appended at the
                // program end, so the fed-back value is written after the rest of the cycle.
                elementCopyToVariableByIndex.AddToLinkedElementList(inputPort.ParentNode.ParentNode as Element);
                data.AddElementToProgramEnd(elementCopyToVariableByIndex);

                // An output already handled is not analyzed a second time; the copy step above is
                // all that is added.
                if (isNotDuplicateStackValue)
                {
                    return;
                }
                handledPorts.Add(outputPort);
                routeNodes.Add(outputPort);
            }

            // Reached for node types other than Element or FeedBackConnector, or when the feedback
            // output resolves to no element.
            if (element == null)
            {
                throw new CompilerException(Resources.CompilerCanNotDefineElementType);
            }

            // The callback sees each element before its inputs are analyzed.
            callback?.Invoke(element);

            AddElementParameters(element, _configParameters);

            // Если есть cвязанные с одним из элементов  
            IList<NShape> elementsForAnalysis = element.GetElementsForAnalysis(data, analysisNode.OutputPort);
            // Each related shape gets its own copy of the route, so sibling branches do not see
            // each other's nodes.
            foreach (var nextNode in elementsForAnalysis)
            {
                CreateListComponent(
                    program,
                    new AnalysisNode(nextNode, null),
                    new List<INNode>(routeNodes),
                    data,
                    cancellationToken,
                    callback);
            }

            // Проверяем все входные порты - Элемента
            List<PortConnection> portList = element.GetAnalyzingInputPorts(data).ToList();
            if (portList.Count > 0)
            {
                foreach (var portNext in portList)
                {
                    // Throws CompilerException if the port has more than one plug.
                    NPlug plug = GetPlugFromInputPort(portNext); // NPlug from Element

                    // если на входной порт ничего не нарисовано
                    // то подставляем константу 
                    if (plug == null)
                    {
                        // An unconnected array input is filled by a multi-push whose cell count
                        // comes from StackCellsForArrayCalculator.
                        if (portNext.TypeLine is ArrayPortDataType arrayType)
                        {
                            var valuePushInStackCount = StackCellsForArrayCalculator.Instance.GetStackCellsCount(arrayType.ArrayType, program);
                            Element multipushElement = new ElementMultiPush(valuePushInStackCount);

                            CreateListComponent(
                                program,
                                new AnalysisNode(multipushElement, null),
                                routeNodes,
                                data,
                                cancellationToken,
                                callback);
                        }
                        else
                        {
                            // An unconnected scalar input gets a constant holding the consuming
                            // element's DefaultValue.
                            Element elementConst = new ElementConstant(element.DefaultValue);
                            CreateListComponent(
                                program,
                                new AnalysisNode(elementConst, null),
                                routeNodes,
                                data,
                                cancellationToken,
                                callback);
                        }
                    }
                    else
                    {
                        NRoutableConnector connector = GetConnectorFromPlug(plug);
                        if (connector != null)
                        {
                            // The route for this input is copied and extended with the connector.
                            // The other plug of the connector is the source side.
                            var nextRouteNodes = new List<INNode>(routeNodes) { connector };
                            NPlug plugPrevious = Equals(connector.StartPlug, plug) ? connector.EndPlug : connector.StartPlug;

                            // For a dangling connector, its removal is posted to the UI thread
                            // with event handling paused, and compilation stops with an error
                            // naming the element.
                            if (IsConnectorBreak(plugPrevious))
                            {
                                _syncContext.Post(a =>
                                {
                                    var serviceStatus = _projectDocument.EventSinkService.PauseEx();
                                    _projectDocument.ActiveLayer.RemoveChild(connector);
                                    _projectDocument.EventSinkService.ResumeEx(serviceStatus);
                                }, null);

                                throw new CompilerException(Resources.BreakConnectorFound, new[] { element });
                            }

                            PortConnection portPrevious = plugPrevious.InwardPort as PortConnection;

                            // A feedback connector on the input side is read through the temporary
                            // variable of its input port. When the source port is Logical, the
                            // variable takes this input's type instead.
                            if (connector is FeedBackConnector)
                            {
                                PortConnection portConnection = (connector as FeedBackConnector).GetInputPort()
                                    ?? throw new InvalidOperationException();

                                var stateInput = data.GetPortState(portConnection);
                                ElementVariable variableInput = stateInput.TemporaryVariable ?? (stateInput.TemporaryVariable = data.CreateTemporaryVariableElement((portPrevious.TypeLine.DataType == PortDataType.Logical) ? portNext.TypeLine : portPrevious.TypeLine));

                                CreateListComponent(
                                    program,
                                    new AnalysisNode(variableInput, null),
                                    nextRouteNodes,
                                    data,
                                    cancellationToken,
                                    callback);
                            }
                            else
                            {
                                AnalysisNode analysisPreviousElement = GetNextElement(portPrevious, data);

                                // A source that resolves to nothing leaves the input unanalyzed,
                                // without an error.
                                if (analysisPreviousElement != default)
                                {
                                    // A macro input's default is ANDed with the consumer's default
                                    // as integers, for example 1 & 0 gives 0.
                                    if (analysisPreviousElement.Node is MacroInput macroInputElement)
                                    {
                                        macroInputElement.DefaultValue = Convert.ToInt32(macroInputElement.DefaultValue) & Convert.ToInt32(element.DefaultValue);
                                    }

                                    try
                                    {
                                        // Runs before portPrevious is appended, so LastIndexOf
                                        // there only finds an earlier visit on this route.
                                        MarkIfConnectorIsCircular(connector, nextRouteNodes, portPrevious, element);

                                        nextRouteNodes.Add(portPrevious);

                                        // For a source port already handled, the element is not
                                        // analyzed again. A variable element from
                                        // GetConnectionPointElement reads the stored value
                                        // instead.
                                        if (handledPorts.LastIndexOf(portPrevious) >= 0)
                                        {
                                            CreateListComponent(
                                                program,
                                                new AnalysisNode(
                                                    GetConnectionPointElement(
                                                    analysisPreviousElement.Node as Element,
                                                    portNext,
                                                    portPrevious,
                                                    data),
                                                portPrevious),
                                                nextRouteNodes,
                                                data,
                                                cancellationToken,
                                                callback);
                                        }
                                        else
                                        {
                                            // Marked before recursing, so any later path reaching
                                            // this port takes the variable branch above.
                                            handledPorts.Add(portPrevious);

                                            CreateListComponent(
                                                program,
                                                analysisPreviousElement,
                                                nextRouteNodes,
                                                data,
                                                cancellationToken,
                                                callback);
                                        }
                                    }
                                    catch (InternalDelayLineException)
                                    {
                                        // The exception is swallowed when the element has no root
                                        // element and rethrown when it has one.
                                        if (element.GetRootElement() != null)
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // проверка вызова PreBuilding - проиграть состояние элемента конфигурации
            (element as IPreBuilding)?.PreBuilding();
            // Pre-building elements are listed ahead of the element that owns them.
            if (element is IPreBuildingElementsOwner preBuildingElementsOwner)
            {
                foreach (var item in preBuildingElementsOwner?.GetPreBuildingElements() ?? null)
                {
                    data.ListElements.Add(item);
                }
            }
            // только после того как уже все скомпилировались
            data.ListElements.Add(element);
            // заполняем словарь инициализации  в Prolog
            string typeForInitialization = element.GetType().Name + element.TypeFB.ToString();
            var list = data.ListTypes;
            // The group list is created the first time a key appears.
            if (!list.TryGetValue(typeForInitialization, out var currentList))
            {
                currentList = new List<Element>();
                list[typeForInitialization] = currentList;
            }

            currentList.Add(element);
        }

        /// <summary>
        /// A plug's grandparent node is the connector that owns it; null if that node is no
        /// NRoutableConnector.
        /// </summary>
        private static NRoutableConnector GetConnectorFromPlug(INNode plug)
        {
            return plug.ParentNode.ParentNode as NRoutableConnector;
        }

        /// <summary>
        /// Valid only for input ports. Gives null when the port has no plug list or the list is
        /// empty, and throws when more than one plug is attached.
        /// </summary>
        private static NPlug GetPlugFromInputPort(PortConnection port)
        {
            if (port.TypePort != PortType.Input)
            {
                throw new InvalidOperationException();
            }

            NNodeList plugs_list = port.Plugs;

            if (plugs_list == null)
            {
                return null;
            }
            else if (plugs_list.Count > 1)
            {
                throw new CompilerException(String.Format(CultureInfo.CurrentCulture, Resources.String144, port.Shape.ToString()));
            }

            return plugs_list.Cast<NPlug>().FirstOrDefault();
        }

        /// <summary>
        /// The variable type is portTo's line type unless that is Logical, in which case portFrom's
        /// is used. When GetVariables returns true, the from-variable is queued for insertion at
        /// elemNext. The to-variable is always returned.
        /// </summary>
        private static Element GetConnectionPointElement(
            Element elemNext,
            PortConnection portFrom,
            PortConnection portTo,
            DataCompiler data)
        {

            if (data.GetVariables(portTo, portTo.TypeLine.DataType != PortDataType.Logical ? portTo.TypeLine : portFrom.TypeLine, out ElementVariable elemVarTo, out ElementVariable elemVarFrom))
            {
                data.AddInsertingElementVariables(elemNext, new[] { elemVarFrom });
            }
            return elemVarTo;
        }

        /// <summary>
        /// Raises only a warning highlight, never an exception. A feedback connector, or a port not
        /// yet on the route, means no loop.
        /// </summary>
        private void MarkIfConnectorIsCircular(NStyleableElement connector, IEnumerable<INNode> routeNodes, NShapePoint portNext, Element fromElement)
        {
            if (connector is FeedBackConnector)
            {
                return;
            }

            List<INNode> nodeList = routeNodes.ToList();

            int chainBeginConnectorIndex = nodeList.LastIndexOf(portNext);

            if (chainBeginConnectorIndex < 0)
            {
                return;
            }

            // From the port's last visit onward, takes the most recently added connector that
            // belongs to the project document itself.
            Connector connectorCircularChain = nodeList
                .Skip(chainBeginConnectorIndex)
                .OfType<Connector>()
                .Reverse()
                .FirstOrDefault(item => item.Drawing == _projectDocument);

            // With no such connector, a loop entirely inside a macro whose element has a root is
            // not flagged.
            if (connectorCircularChain == null)
            {
                if (connector.Drawing is Macro && CheckElementIsChild(fromElement))
                {
                    return;
                }
            }
            else
            {
                if (connectorCircularChain.Drawing is Macro && CheckElementIsChild(connectorCircularChain.FromShape))
                {
                    return;
                }

                // A chain connector found on the project document is highlighted instead of the
                // current one.
                connector = connectorCircularChain;
            }

            _syncContext.Post(a =>
            {
                _projectDocument.HighlightWarningElement(connector, Resources.ShouldSetDelayLine);
            }, null);
        }

        private bool CheckElementIsChild(Element fromElement)
        {
            // the below contains extra complication for the case when the element belongs to a Macro, which belong to another Macro

            if (fromElement == null)
            {
                throw new ArgumentNullException(nameof(fromElement));
            }

            // An element without a root element gives false with no highlight. Otherwise its root
            // is highlighted with no message and true is returned.
            var elementParent = fromElement.GetRootElement();
            if (elementParent == null)
            {
                return false;
            }

            _syncContext.Post(a =>
            {
                _projectDocument.HighlightWarningElement(elementParent, null);
            }, null);

            return true;
        }

        /// <summary>
        /// A connector end is broken when its plug is missing or not glued to any port.
        /// </summary>
        private static bool IsConnectorBreak(NConnectionPoint plug)
        {
            return plug == null || plug.InwardPort == null;
        }

        /// <summary>
        /// Only elements implementing IConfigurationParameters are collected, and duplicates are
        /// skipped by IndexOf equality.
        /// </summary>
        private static void AddElementParameters(Element element, IList<IConfigurationParameters> configParameters)
        {
            if (!(element is IConfigurationParameters parameters))
            {
                return;
            }

            if (configParameters.IndexOf(parameters) < 0)
            {
                configParameters.Add(parameters);
            }
        }

        /// <summary>
        /// Resets the index of every variable descriptor in the given drawing.
        /// </summary>
        protected static void ResetVariableIndexes(DrawingDocument drawingDocument)
        {
            foreach (BaseVariableInfo item in drawingDocument.GetVariableDescriptors())
            {
                BaseVariableInfo.ResetIndex(item);
            }
        }

        /// <summary>
        /// The loading variable is created on first use and cached in the port state. Its STORE
        /// twin shares the same index, so a store and a later load use one slot. The copy element
        /// is built from the loading index and the destination index, for example 5 and 7.
        /// </summary>
        private static ElementThatCopyToVariableByIndex GetCopyToVariableElement(
            PortState portState,
            PortDataType portDataType,
            DataCompiler dataCompiler,
            int destinationVariableIndex)
        {

            ElementVariable elementVariable = portState.LoadingVariable
                ?? (portState.LoadingVariable = dataCompiler.CreateTemporaryVariableElement(portDataType));

            if (portState.StoreVariable == null)
            {
                portState.StoreVariable = new ElementVariable(elementVariable.IndexVariable, elementVariable.PortDataType, FB.STORE)
                {
                    IsNotDuplicateStackValue = true,
                    RouteObstacleType = RouteObstacleType.Connectors
                };
            };

            return new ElementThatCopyToVariableByIndex(elementVariable.IndexVariable, destinationVariableIndex);
        }
    }

    /// <summary>
    /// Satisfied when neither variable is Bit while the other is Int, in either order. For example,
    /// Bit with Int fails, while Int with Int passes.
    /// </summary>
    public sealed class CanNotReadBitFromLongVariableSpecification : ISpecification<Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo>
    {
        private readonly Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo _variableModel;

        public CanNotReadBitFromLongVariableSpecification(Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo variableInfo)
        {
            _variableModel = variableInfo;
        }

        public bool IsSatisfied(Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo entity)
        {
            return !CanReadBitFromLongVariable(_variableModel.Type, entity.Type) &&
                   !CanReadBitFromLongVariable(entity.Type, _variableModel.Type);
        }

        private static bool CanReadBitFromLongVariable(VariableType a, VariableType b)
        {
            return a == VariableType.Bit && b == VariableType.Int;
        }
    }
}
