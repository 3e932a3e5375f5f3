/*
 * Turns a drawing into an ordered list of builders by walking its connection graph backwards. The
 * walk starts from every ordering node on the active layer, then recursively visits the elements
 * that feed each input port, and appends each element only after its inputs, so producers come
 * before consumers. A DataCompiler is shared across the whole walk: it holds the handled ports,
 * the per-port variable state, the end-of-cycle set and the post-building copies. Each route list
 * records the path from the current root, and this is how loops without a delay line are detected.
 * Warning highlights are posted to the synchronization context captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using FB = Jalmenex.ProgrammableRelay.FB;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public abstract class AnalyzerSchemeBase : AnalyzerBase
    {
        /// <summary>
        /// Collects each distinct element that carries configuration parameters. This code only
        /// adds to the list, so entries from every walk by this analyzer accumulate here.
        /// </summary>
        private readonly List<IConfigurationParameters> _configParameters =
            new List<IConfigurationParameters>();
        protected readonly DrawingDocument _drawingDocument;
        protected readonly Generator _generator;
        private readonly AnalysisBaseRule _analysisRule;
        /// <summary>
        /// The constructor throws InvalidOperationException when no context is current, so the
        /// analyzer must be created on a thread that has one. Highlights are posted here because
        /// the walk itself may run on a pool thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// Maps a connected port to the element that owns it. A null result is a CompilerException
        /// for a feedback connector, and a skipped input on an ordinary connector.
        /// </summary>
        protected abstract Element GetNextElement(PortConnection portNext);

        public abstract Task<List<ProgramItem>> CreateProgramItemsAsync(bool isWritingProgram, Action<Element> callback = null);

        internal AnalyzerSchemeBase(DrawingDocument drawingDocument, Generator generator, AnalysisBaseRule analysisRule)
        {
            _drawingDocument = drawingDocument;
            _generator = generator;
            // A null rule is replaced by the shared Empty rule, so Run can be called without a
            // null check.
            _analysisRule = analysisRule ?? AnalysisBaseRule.Empty;
            _syncContext = SynchronizationContext.Current ?? throw new InvalidOperationException();
        }

        internal IEnumerable<IConfigurationParameters> GetConfigParameters()
        {
            return _configParameters;
        }

        /// <summary>
        /// Definition variables of all elements
        /// </summary>
        protected IList<IBuilder> CreateListComponent(ProgramCode program, bool isWritingProgram, DataCompiler data,
            CancellationToken cancellationToken, Action<Element> callback = null)
        {
            // This static flag is set before any element is visited, so it applies to the whole
            // walk.
            MemoryPool.IsWritingProgram = isWritingProgram;
            // This is the same list the recursive overload appends to, so the returned list holds
            // every visited element followed by the post-building copies.
            var destination = data.ListElements;
            // Only nodes implementing IOrderSorting become roots. Every Element on the layer is
            // first registered in the end-of-cycle set, which is drained after the roots are
            // walked.
            var sorted = new NNodeList(_drawingDocument.ActiveLayer.Nodes.OfType<IOrderSorting>().ToArray());
            data.AddToEndOfCycle(_drawingDocument.ActiveLayer.Nodes.OfType<Element>());
            sorted.Sort(OrderComparer.Current);
            program.CountVariable = 0;
            // Each root starts with an empty route, but handled ports persist across roots. An
            // element already reached through a port is therefore not walked again from a later
            // root.
            foreach (INNode node in sorted)
            {
                CreateListComponent(program, node, new List<INNode>(), data, cancellationToken, callback);
            }

            // Leftover end-of-cycle elements are walked next, except those whose variable
            // descriptors include any virtual one. Elements that are not descriptor containers
            // give null, which becomes true through "?? true", so they are always walked.
            foreach (var element in GetPostCycleElements(data).Where(element => !(element as IVariableDescriptorContainer)
                                                                                    ?.GetVariableDescriptors()
                                                                                    .Cast<BaseVariableInfo>()
                                                                                    .Any(item => item.IsVirtual) ?? true))
            {
                CreateListComponent(program, element, new List<INNode>(), data, cancellationToken, callback);
            }
            
            // Queued inserts from feedback connectors and revisited ports are committed only once
            // every element is in the list.
            data.CommitInsertingElementVariables();
            // The feedback copy elements go after all other elements, so a fed-back value reaches
            // its temporary only at the end of the list.
            destination.AddRange(data.PostBuildingElements);
            return destination;
        }

        /// <summary>
        /// Drains the end-of-cycle set until a fresh query finds it empty. Each element is removed
        /// only after the caller has walked it, because removal follows the yield, and any elements
        /// added while walking are picked up on the next pass.
        /// </summary>
        private static IEnumerable<Element> GetPostCycleElements(DataCompiler data)
        {
            while (true)
            {
                var leftElements = data.GetElementsFromEndOfCycle();
                if (!leftElements.Any()) break;

                foreach (var element in leftElements)
                {
                    yield return element;
                    data.RemoveFromEndOfCycle(element);
                }
            }
        }

        /// <summary>
        /// Resolves a node to an Element, either directly or through the output side of a feedback
        /// connector. It then walks the element's extra analysis nodes and input ports depth-first,
        /// and finally appends the element to ListElements and groups it in ListTypes.
        /// </summary>
        protected void CreateListComponent(ProgramCode program, INNode analysisNode, ICollection<INNode> routeNodes, DataCompiler data,
            CancellationToken cancellationToken, Action<Element> callback = null)
        {
            // Cancellation is checked at every node, so a long walk stops at the next visit.
            cancellationToken.ThrowIfCancellationRequested();

            Element element = null;
            var handledPorts = data.HandledPorts;
            var analysisNodeType = analysisNode.GetType();
            // Any Element subtype is accepted, but a FeedBackConnector is matched only by its
            // exact type.
            if (typeof(Element).IsAssignableFrom(analysisNodeType))
            {
                element = analysisNode as Element;
            }
            else if (analysisNodeType == typeof(FeedBackConnector))
            {
                // On a feedback connector, the element is the one at its output port. The input
                // side receives a temporary variable, created once and then reused from its port
                // state.
                var connector = (FeedBackConnector) analysisNode;
                var portNext = connector.GetOutputPort();
                element = GetNextElement(portNext);
                var portNextState = data.GetPortState(portNext);

                var portTo = connector.GetInputPort();

                var portToState = data.GetPortState(portTo);
                var temporary = portToState.TemporaryVariable;
                if (temporary == null)
                {
                    temporary = portToState.TemporaryVariable = data.CreateTemporaryVariable(portTo.TypeLine);
                }
                var destinationVariable = temporary;

                // The output port has no loading variable yet only the first time any feedback
                // connector from it is met.
                var isNewElementVariable = portNextState.LoadingVariable == null;
                var isExistedPort = handledPorts.IndexOf(portNext) >= 0;

                // This builds a copy from the output's loading slot to the temporary. For example,
                // loading index 7 and temporary index 12 give a copy from 7 to 12.
                var copiable = GetCopiableVariables(portNextState, portNext, data, destinationVariable.IndexVariable);
                if (isNewElementVariable)
                {
                    // On first use, the output's store variable is queued for insertion after the
                    // element. It is marked as duplicate only when its port was already walked.
                    var storeVariable = portNextState.StoreVariable;
                    data.AddInsertingElementVariables(element, storeVariable);
                    storeVariable.IsNotDuplicateStackValue = !isExistedPort;
                }
                copiable.AddToElementConnectedList((portTo.ParentNode.ParentNode as Element));

                // The copy is held back and appended after every element by the outer overload.
                data.PostBuildingElements.Add(copiable);

                // The output element was already walked through this port, so walking it again
                // would list it twice.
                if (isExistedPort)
                {
                    return;
                }

                handledPorts.Add(portNext);
                routeNodes.Add(portNext);
            }

            // Reached when neither case resolved an element, or GetNextElement returned null.
            if (element == null)
            {
                throw new CompilerException(Resources.CompilerCanNotDefineElementType);
            }

            // The callback fires before the upstream walk, so it sees elements in visiting order,
            // not in final list order.
            callback?.Invoke(element);

            AddElementParameters(element, _configParameters);

            _analysisRule.Run(element);

            // Extra nodes named by the element are walked before its inputs, each on a copy of the
            // route.
            foreach (var node in element.GetElementsForAnalysis(data))
            {
                CreateListComponent(program, node, routeNodes.ToList(), data, cancellationToken, callback);
            }

            var ports = element.GetAnalyzingInputPorts(data).ToList();
            if (ports.Count > 0)
            {
                foreach (var port in ports)
                {
                    // An input with no plugs gets a constant holding the element's DefaultValue.
                    // The constant is walked, so it lands in the list before this element.
                    var plug = GetPlugFromInputPort(port);
                    if (plug == null)
                    {
                        CreateListComponent(program, new ElementConstant(element.DefaultValue), routeNodes, data, cancellationToken, callback);
                        continue;
                    }

                    var connector = GetConnectorFromPlug(plug);
                    // A plug that does not sit on a routable connector contributes nothing for
                    // this port.
                    if (connector == null)
                    {
                        continue;
                    }
                    var routeNodesList = new List<INNode>(routeNodes) {connector};

                    // Picks the plug at the far end of the connector from this input.
                    NPlug plugTarget = !Equals(connector.StartPlug, plug) ? connector.StartPlug : connector.EndPlug;
                    // For a dangling connector, the connector is removed with the event sink
                    // paused, so the removal raises no diagram events. Compilation then fails with
                    // this element attached.
                    if (IsConnectorBreak(plugTarget))
                    {
                        ((NService) _drawingDocument.EventSinkService).Pause();
                        _drawingDocument.ActiveLayer.RemoveChild(connector);
                        ((NService) _drawingDocument.EventSinkService).Resume();

                        throw new CompilerException(Resources.BreakConnectorFound, new [] { element });
                    }

                    var portTo = ((NConnectionPoint) plugTarget).InwardPort as PortConnection;
                    Element elemNext;
                    // The loop through a feedback connector is not followed. The input instead
                    // reads the connector's temporary, typed by portTo, or by this port when
                    // portTo's TypeLine is -1; for example, -1 and 2 give a type-2 temporary.
                    if (connector is FeedBackConnector)
                    {
                        var portConnector = (connector as FeedBackConnector).GetInputPort();
                        if (portConnector == null)
                        {
                            // A feedback connector without an input port cannot be given a
                            // temporary.
                            throw new InvalidOperationException();
                        }

                        var portState = data.GetPortState(portConnector);

                        var temporary = portState.TemporaryVariable;
                        if (temporary == null)
                        {
                            temporary = portState.TemporaryVariable =
                                data.CreateTemporaryVariable(portTo.TypeLine == -1 ? port.TypeLine : portTo.TypeLine);
                        }

                        var destinationVariable = temporary;
                        CreateListComponent(program, destinationVariable, routeNodesList, data, cancellationToken, callback);
                    }
                    else
                    {
                        elemNext = GetNextElement(portTo);
                        if (elemNext != null)
                        {
                            // A macro input's default becomes the bitwise AND of its own and this
                            // element's default; for example, 1 and 0 give 0.
                            if (elemNext is MacroInput) elemNext.DefaultValue = (int) elemNext.DefaultValue & (int) element.DefaultValue;
                            try
                            {
                                // The circular check runs before portTo is added, so it finds an
                                // earlier occurrence of portTo on the path.
                                MarkIfConnectorIsCircular(connector, routeNodesList, portTo, element);

                                routeNodesList.Add(portTo);
                                // A port reached before is not walked again. Its variable is read
                                // through a connection-point element instead.
                                if (handledPorts.LastIndexOf(portTo) >= 0)
                                {
                                    CreateListComponent(program, GetConnectionPointElement(elemNext, port, portTo, data), routeNodesList, data, cancellationToken, callback);
                                    continue;
                                }
                                handledPorts.Add(portTo);

                                CreateListComponent(program, elemNext, routeNodesList, data, cancellationToken, callback);
                            }
                            catch (DomainLayer.Compilers.InternalDelayLineException)
                            {
                                // A missing delay line is tolerated only for top-level elements.
                                // Inside a macro instance, which has a root element, the exception
                                // propagates.
                                if (element.GetRootElement() != null) throw;
                            }
                        }
                    }
                }
            }

            // The pre-building hook runs after every upstream element is in the list.
            var uPreBuilding = element as IPreBuilding;
            uPreBuilding?.PreBuilding();

            // Appending after the inputs gives post-order, so each element follows the elements
            // that feed it.
            data.ListElements.Add(element);
            // The group key joins the runtime class name and TypeFB, so one class with two TypeFB
            // values forms two groups.
            var elementType = element.GetType().Name + element.TypeFB;
            List<Element> typeElements;
            if (!data.ListTypes.TryGetValue(elementType, out typeElements))
            {
                typeElements = new List<Element>();
                data.ListTypes[elementType] = typeElements;
            }
            typeElements.Add(element);
        }

        private static NRoutableConnector GetConnectorFromPlug(INNode plug)
        {
            return plug.ParentNode.ParentNode as NRoutableConnector;
        }

        private static NPlug GetPlugFromInputPort(PortConnection port)
        {
            // Only input ports are accepted. More than one plug on an input is a compile error
            // naming the port's shape.
            if (port.TypePort != Port.Input) throw new InvalidOperationException();
            var plugs = port.Plugs;
            if (plugs == null) return null;

            if (plugs.Count > 1) throw new CompilerException(string.Format(CultureInfo.CurrentCulture, Resources.String144, port.Shape));
            return plugs.Cast<NPlug>().FirstOrDefault();
        }

        /// <summary>
        /// Asks the compiler for portTo's variables, using portFrom's type when portTo's TypeLine
        /// is -1. On success, the element variables are queued after elemNext, and the destination
        /// variable stands in for the already walked element.
        /// </summary>
        private static Element GetConnectionPointElement(Element elemNext, PortConnection portFrom, PortConnection portTo, DataCompiler data)
        {
            ElementVariable elementVariables;
            ElementVariable destinationVariable;
            if (data.GetVariables(portTo, portTo.TypeLine == -1 ? portFrom.TypeLine : portTo.TypeLine, out destinationVariable, out elementVariables, false))
            {
                data.AddInsertingElementVariables(elemNext, elementVariables);
            }

            return destinationVariable;
        }
        /// <summary>
        /// A loop exists when portNext already lies on the route. The warning goes to the last
        /// connector of this drawing inside the loop segment, or to the given connector when there
        /// is none. Loops attributed to a macro child highlight the macro's root instead.
        /// </summary>
        private void MarkIfConnectorIsCircular(NStyleableElement connector, IEnumerable<INNode> routeNodes, NShapePoint portNext, Element fromElement)
        {
            if (connector is FeedBackConnector) return;

            var nodes = routeNodes.ToList();
            var indexPort = nodes.LastIndexOf(portNext);
            if (indexPort < 0) return;

            // Reverse then FirstOrDefault gives the last matching connector in route order,
            // starting from the earlier occurrence of the port.
            var lastConnector = nodes.Skip(indexPort).OfType<Connector>().Reverse().FirstOrDefault(item => Equals(item.Drawing, _drawingDocument));
            if (lastConnector == null)
            {
                if (connector.Drawing is Macro && CheckElementIsChild(fromElement)) return;
            }
            else
            {
                if (lastConnector.Drawing is Macro && CheckElementIsChild(lastConnector.FromShape as Element))
                {
                    return;
                }
                connector = lastConnector;
            }

            // Post is asynchronous, so the highlight appears on the captured context after the
            // walk has moved on.
            _syncContext.Post(_ =>
            {
                _drawingDocument.HighlightWarningElement(connector, Resources.ShouldSetDelayLine);
            }, null);
        }

        /// <summary>
        /// Returns true only when the element has a root element, and posts a highlight of that
        /// root as a side effect. A null element throws.
        /// </summary>
        private bool CheckElementIsChild(Element fromElement)
        {
            if (fromElement == null) throw new ArgumentNullException(nameof(fromElement));

            var rootElement = fromElement.GetRootElement();
            if (rootElement == null) return false;

            _syncContext.Post(_ =>
            {
                _drawingDocument.HighlightWarningElement(rootElement);
            }, null);

            return true;
        }

        private static bool IsConnectorBreak(NConnectionPoint plug)
        {
            // The target counts as broken when the far plug is missing or not attached to any
            // port.
            return plug == null || plug.InwardPort == null;
        }

        /// <summary>
        /// Adding configuration parameters for element
        /// </summary>
        private static void AddElementParameters(Element element, IList<IConfigurationParameters> configParameters)
        {
            var uConfigParameters = element as IConfigurationParameters;
            if (uConfigParameters == null) return;

            // Entries are deduplicated with IndexOf, so an element met on several paths is listed
            // once.
            if (configParameters.IndexOf(uConfigParameters) < 0)
            {
                configParameters.Add(uConfigParameters);
            }
        }

        protected static void ResetVariableIndexes(DrawingDocument drawingDocument)
        {
            // Resets the index of every variable descriptor in the given document.
            foreach (var info in drawingDocument.GetVariableDescriptors(null))
            {
                BaseVariableInfo.ResetIndex(info);
            }
        }

        /// <summary>
        /// Lazily creates the port's loading variable as a temporary of the port's type. A store
        /// variable shares its index and type. Both are cached on the port state, so every feedback
        /// connector from the same output shares one loading slot.
        /// </summary>
        private static ElementCopyFromVariableIndex GetCopiableVariables(PortState portState, PortConnection port, DataCompiler dataCompiler, int destinationVariableIndex)
        {
            var loadingVariable = portState.LoadingVariable ?? (portState.LoadingVariable = dataCompiler.CreateTemporaryVariable(port.TypeLine));
            if (portState.StoreVariable == null)
            {
                portState.StoreVariable = new ElementVariable(loadingVariable.IndexVariable, loadingVariable.TypeVariable, FB.AutoBase)
                {
                    IsNotDuplicateStackValue = true,
                    RouteObstacleType=RouteObstacleType.Bounds
                };
            }

            var copiable = new ElementCopyFromVariableIndex(loadingVariable.IndexVariable, destinationVariableIndex);

            return copiable;
        }
    }
}
