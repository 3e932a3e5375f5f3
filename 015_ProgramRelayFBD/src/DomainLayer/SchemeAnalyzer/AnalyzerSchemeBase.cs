/*
 * Compiles a diagram document into an ordered list of building elements for a relay program by
 * walking its node graph depth-first. The top-level CreateListComponent sorts the layer's nodes
 * and recursively resolves each element's input connections back to their sources, so sources are
 * listed before the elements that read them. It then drains the elements queued for the end of the
 * cycle and appends post-building copy steps. Feedback connectors become temporary variables plus
 * copy elements, and loops found on the current route are flagged for a delay line.
 * AnalyzerSchemeDefault runs this on a background task under a shared lock, tracks the macros it
 * meets, then runs its child analyzers.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Collections;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Exporting.Document;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
	public abstract class AnalyzerSchemeBase : AnalyzerBase
	{
		/// <summary>
		/// Collects each distinct configurable element met during analysis; read back through
		/// GetConfigParameters once analysis is done.
		/// </summary>
		private readonly List<IConfigurationParameters> _configParameters;
		protected readonly DrawingDocument _drawingDocument;
		protected readonly Generator _generator;
		private readonly BaseRule _analysisRule;
		/// <summary>
		/// Captured at construction so that connector removal and warning highlights raised on the
		/// analysis thread are posted back to the thread that created the analyzer.
		/// </summary>
		private readonly SynchronizationContext _syncContext;

		public abstract Task<List<ProgramItem>> CreateProgramItemsAsync(bool isWritingProgram, Action<Element> callback = null);

		protected abstract Element GetNextElement(PortConnection portNext);

		internal AnalyzerSchemeBase(DrawingDocument drawingDocument, Generator generator, BaseRule analysisRule)
		{
			_drawingDocument = drawingDocument;
			_generator = generator;

			_analysisRule = analysisRule ?? BaseRule.Empty;
			// The analyzer must be created on a thread that has a synchronization context,
			// otherwise construction fails here.
			_syncContext = SynchronizationContext.Current ?? throw new InvalidOperationException();

			_configParameters = new List<IConfigurationParameters>();
		}

		internal IEnumerable<IConfigurationParameters> GetConfigParameters()
		{
			return _configParameters;
		}

		protected IList<IBuildingElement> CreateListComponent(ProgramCode program, bool isWritingProgram, DataCompiler data, CancellationToken cancellationToken, Action<Element> callback = null)
		{
			// This flag is static, so concurrent analyses would share it; AnalyzerSchemeDefault
			// serializes runs with a lock.
			MemoryPool.IsWritingProgram = isWritingProgram;

			// The returned list is the same instance as data.ListElements, which the recursive
			// overload fills in dependency order.
			List<IBuildingElement> programItem = data.ListElements;
			NNodeList nodes = new NNodeList(_drawingDocument.ActiveLayer.Nodes.OfType<IOrderSorting>().ToArray());

			// Every element is queued for the end of the cycle first, so any element not consumed
			// during the sorted walk is still visited afterwards.
			data.AddToEndOfCycle(_drawingDocument.ActiveLayer.Nodes.OfType<Element>());

			nodes.Sort(OrderComparer.Current);

			program.CountVariable = 0;
			foreach (INNode analysisNode in nodes)
			{
				CreateListComponent(program, analysisNode, new List<INNode>(), data, cancellationToken, callback);
			}

			foreach (Element element in GetPostCycleElements(data).Where(element =>
			{
				if (!(element is IVariableDescriptorContainer container))
				{
					return true;
				}

				// A container is skipped only if at least one of its variable descriptors is
				// virtual; non-containers are always processed.
				return !container.GetVariableDescriptors().Cast<BaseVariableInfo>().Any(item => item.IsVirtual);
			}))
			{
				CreateListComponent(program, element, new List<INNode>(), data, cancellationToken, callback);
			}
			
			// Inserting variables are committed only after both passes, and the post-building copy
			// elements go last, after all regular elements.
			data.CommitInsertingElementVariables();
			programItem.AddRange(data.PostBuildingElements);

			return programItem;
		}

		private static IEnumerable<Element> GetPostCycleElements(DataCompiler data)
		{
			// The queue is re-queried after each pass, so elements still queued after a pass are
			// yielded again in a later one.
			while (data.GetElementsFromEndOfCycle().Any())
			{
				foreach (Element element in data.GetElementsFromEndOfCycle())
				{
					yield return element;
					// Removal runs when the consumer asks for the next item, so elements rejected
					// by the Where filter in the caller are still removed and the loop ends.
					data.RemoveFromEndOfCycle(element);
				}
			}
		}




		/// <summary>
		/// Post-order recursion: the node's analysis children and the sources of its input ports
		/// are handled before the element itself is added to ListElements and ListTypes.
		/// </summary>
		protected void CreateListComponent(ProgramCode program, INNode analysisNode, ICollection<INNode> routeNodes, DataCompiler data, CancellationToken cancellationToken, Action<Element> callback = null)
		{
			cancellationToken.ThrowIfCancellationRequested();

			Element element = null;
			List<NPort> handledPorts = data.HandledPorts;
			Type type = analysisNode.GetType();

			if (typeof(Element).IsAssignableFrom(type))
			{
				element = analysisNode as Element;
			}
			else if (type == typeof(FeedBackConnector))
			{
				FeedBackConnector connector = (FeedBackConnector)analysisNode;
				PortConnection outputPort = connector.GetOutputPort();

				element = GetNextElement(outputPort);

				PortState needlePortState = data.GetPortState(outputPort);

				PortConnection portConnection2 = connector.GetInputPort();
				PortState portState2 = data.GetPortState(portConnection2);

				ElementVariable tempVar = portState2.TemporaryVariable;
				if (tempVar == null)
				{
					tempVar = portState2.TemporaryVariable = data.CreateTemporaryVariable(portConnection2.TypeLine);
				}

				// Checked before GetCopiableVariables, which sets LoadingVariable, so this is true
				// only on the first visit of this output port.
				bool inCycle = needlePortState.LoadingVariable == null;
				bool needHandle = handledPorts.IndexOf(outputPort) >= 0;

				ElementCopyFromVariableIndex copiableVariables = GetCopiableVariables(needlePortState,
					outputPort, data, tempVar.IndexVariable);

				if (inCycle)
				{
					ElementVariable variable = needlePortState.StoreVariable;
					// On the first visit the duplicate store variable is attached to the element
					// so the output value is kept for the copy; it counts as a stack duplicate
					// only if the port was already handled.
					data.AddInsertingElementVariables(element, variable);
					variable.IsNotDuplicateStackValue = !needHandle;
				}
				copiableVariables.AddToElementConnectedList((portConnection2.ParentNode.ParentNode as Element));

				// The copy from the loading variable into the temporary variable is emitted after
				// all regular elements, closing the feedback loop for the next cycle.
				data.PostBuildingElements.Add(copiableVariables);

				if (needHandle)
				{
					// An already handled output port contributes only the copy element; the
					// element behind it is not analyzed again.
					return;
				}

				handledPorts.Add(outputPort);
				routeNodes.Add(outputPort);
			}

			if (element == null)
			{
				throw new CompilerException(Resources.CompilerCanNotDefineElementType);
			}

			if (callback != null)
			{
				callback.Invoke(element);
			}

			AddElementParameters(element, _configParameters);
			_analysisRule.Run(element);

			foreach (INNode nextAnalysisNode in element.GetElementsForAnalysis(data))
			{
				// Each child gets its own copy of the route, so branches do not see each other's
				// ports during loop detection.
				CreateListComponent(program, nextAnalysisNode, routeNodes.ToList(), data, cancellationToken, callback);
			}

			List<PortConnection> analyzingInputPorts = element.GetAnalyzingInputPorts(data).ToList();
			if (analyzingInputPorts.Count > 0)
			{
				foreach (PortConnection port in analyzingInputPorts)
				{
					NPlug nPlug = GetPlugFromInputPort(port);

					if (nPlug == null)
					{
						// An input with no plug list is fed from a constant built from the
						// element's default value.
						CreateListComponent(program, new ElementConstant(element.DefaultValue), routeNodes, data, cancellationToken, callback);
						continue;
					}

					NRoutableConnector connector = GetConnectorFromPlug(nPlug);

					if (connector == null)
					{
						continue;
					}

					List<INNode> routeNodes2 = new List<INNode>(routeNodes) { connector };

					// The port on the far side of the connector is whichever plug is not the one
					// attached to this input.
					NPlug nextPortPoint = object.Equals(connector.StartPlug, nPlug) ? connector.EndPlug : connector.StartPlug;

					if (IsConnectorBreak(nextPortPoint))
					{
						// The dangling connector is removed on the captured context with document
						// events paused, and the compile is aborted with the element named in the
						// error.
						_syncContext.Post(new SendOrPostCallback(a =>
						{
							ServiceStatus serviceStatus = _drawingDocument.EventSinkService.PauseEx();
							_drawingDocument.ActiveLayer.RemoveChild(connector);
							_drawingDocument.EventSinkService.ResumeEx(serviceStatus);
						}), null);

						throw new CompilerException(Resources.BreakConnectorFound, new[] { element });
					}

					PortConnection nextPort = nextPortPoint.InwardPort as PortConnection;

					if (connector is FeedBackConnector)
					{
						PortConnection outputPort = (connector as FeedBackConnector).GetInputPort();
						if (outputPort == null)
						{
							throw new InvalidOperationException();
						}

						PortState portState2 = data.GetPortState(outputPort);
						ElementVariable tempVar = portState2.TemporaryVariable;
						if (tempVar == null)
						{
							// The temporary variable takes the line type of the far port, or of
							// this input port when the far port's type is -1.
							tempVar = portState2.TemporaryVariable = data.CreateTemporaryVariable(nextPort.TypeLine == -1 ? port.TypeLine : nextPort.TypeLine);
						}

						// The input reads the feedback temporary variable instead of walking back
						// through the loop.
						CreateListComponent(program, tempVar, routeNodes2, data, cancellationToken, callback);
						continue;
					}

					Element elemNext = GetNextElement(nextPort);
					if (elemNext == null)
					{
						continue;
					}

					if (elemNext is MacroInput)
					{
						// A macro input's default value is narrowed by a bitwise AND with the
						// consuming element's default, e.g. 6 & 3 gives 2.
						elemNext.DefaultValue = (int)elemNext.DefaultValue & (int)element.DefaultValue;
					}

					try
					{
						MarkIfConnectorIsCircular(connector, routeNodes2, nextPort, element);

						routeNodes2.Add(nextPort);

						// A port reached before is not re-emitted; its stored output variable is
						// used and the index variable is attached to the source element.
						if (handledPorts.LastIndexOf(nextPort) >= 0)
						{
							CreateListComponent(program, GetConnectionPointElement(elemNext, port, nextPort, data), routeNodes2, data, cancellationToken, callback);
						}
						else
						{
							handledPorts.Add(nextPort);
							CreateListComponent(program, elemNext, routeNodes2, data, cancellationToken, callback);
						}
					}
					catch (InternalDelayLineException)
					{
						// A delay-line exception is swallowed only for elements without a root
						// element; inside a macro it propagates to the caller.
						if (element.GetRootElement() != null)
						{
							throw;
						}
					}
				}
			}

			if (element is IPreBuilding preBuilding)
			{
				preBuilding.PreBuilding();
			}

			data.ListElements.Add(element);

			// Elements are grouped by class name followed by the TypeFB text, so a class "X" with
			// TypeFB rendering "Y" lands under key "XY".
			string elemType = element.GetType().Name + element.TypeFB.ToString();
			Dictionary<string, List<Element>> listTypes = data.ListTypes;

			if (!listTypes.TryGetValue(elemType, out List<Element> elements))
			{
				elements = new List<Element>();
				listTypes[elemType] = elements;
			}
			elements.Add(element);
		}

		private static NRoutableConnector GetConnectorFromPlug(INNode plug)
		{
			return plug.ParentNode.ParentNode as NRoutableConnector;
		}

		private static NPlug GetPlugFromInputPort(PortConnection port)
		{
			if (port.TypePort != NPortType.Input)
			{
				throw new InvalidOperationException();
			}

			// When the port's plugs are not an NNodeList, the caller treats the input as
			// unconnected; with zero plugs FirstOrDefault also gives null.
			if (!(port.Plugs is NNodeList nodes))
			{
				return null;
			}

			// An input may take at most one wire; more raise a compiler error naming the port's
			// shape.
			if (nodes.Count > 1)
			{
				throw new CompilerException(string.Format(CultureInfo.CurrentCulture, Resources.String144, port.Shape.ToString()));
			}

			return nodes.Cast<NPlug>().FirstOrDefault();
		}

		private static Element GetConnectionPointElement(Element elemNext, PortConnection portFrom, PortConnection portTo, DataCompiler data)
		{
			ElementVariable indexVar;
			ElementVariable outputVar;
			// Line type falls back to the source port's when the destination port reports -1.
			bool found = data.GetVariables(
				port: portTo,
				type: portTo.TypeLine == -1 ? portFrom.TypeLine : portTo.TypeLine,
				destinationVariable: out outputVar,
				indexVar: out indexVar);

			if (found)
			{
				data.AddInsertingElementVariables(elemNext, indexVar);
			}

			// The output variable is returned even when nothing was found; the index variable is
			// attached only on success.
			return outputVar;
		}

		private void MarkIfConnectorIsCircular(NStyleableElement connector, IEnumerable<INNode> routeNodes, NShapePoint portNext, Element fromElement)
		{
			if (connector is FeedBackConnector)
			{
				return;
			}

			List<INNode> routes = routeNodes.ToList();
			// A route that already contains the destination port means this connector closes a
			// loop on the current path.
			int breakIndex = routes.LastIndexOf(portNext);
			if (breakIndex < 0)
			{
				return;
			}

			// Picks the last connector on the looped part of the route that belongs to this
			// analyzer's document rather than to a macro.
			Connector anotherConnector = routes.Skip(breakIndex)
											  .OfType<Connector>()
											  .Reverse()
											  .FirstOrDefault(item => item.Drawing == _drawingDocument);

			if (anotherConnector == null)
			{
				// When the loop lies inside a macro, the root element is highlighted instead of
				// the connector and no delay-line warning is raised.
				if (connector.Drawing is Macro && CheckElementIsChild(fromElement))
				{
					return;
				}
			}
			else
			{
				if (anotherConnector.Drawing is Macro && CheckElementIsChild(anotherConnector.FromShape as Element))
				{
					return;
				}

				// The warning is moved to the connector found in this document so it points at
				// something the user can edit.
				connector = anotherConnector;
			}

			_syncContext.Post(new SendOrPostCallback(a =>
			{
				_drawingDocument.HighlightWarningElement(connector, Resources.ShouldSetDelayLine);
			}), null);
		}

		private bool CheckElementIsChild(Element fromElement)
		{
			if (fromElement == null)
			{
				throw new ArgumentNullException(nameof(fromElement));
			}

			// An element without a root element is not inside a macro; for one that is, its root
			// gets a warning highlight without a message.
			Element element = fromElement.GetRootElement();
			if (element == null)
			{
				return false;
			}


			_syncContext.Post(new SendOrPostCallback(a =>
			{
				_drawingDocument.HighlightWarningElement(element, null);
			}), null);

			return true;
		}

		private static bool IsConnectorBreak(NConnectionPoint plug)
		{
			// A connector end counts as broken when it has no plug or the plug is not attached to
			// any port.
			return plug == null || plug.InwardPort == null;
		}

		private static void AddElementParameters(Element element, IList<IConfigurationParameters> configParameters)
		{
			if (!(element is IConfigurationParameters item))
			{
				return;
			}

			// Duplicates are found with IndexOf, i.e. by Equals, so each configurable element is
			// listed once.
			if (configParameters.IndexOf(item) < 0)
			{
				configParameters.Add(item);
			}
		}

		protected static void ResetVariableIndexes(DrawingDocument drawingDocument)
		{
			foreach (BaseVariableInfo variableDescriptor in drawingDocument.GetVariableDescriptors(null))
			{
				BaseVariableInfo.ResetIndex(variableDescriptor);
			}
		}

		private static ElementCopyFromVariableIndex GetCopiableVariables(PortState portState, PortConnection port, DataCompiler dataCompiler, int destinationVariableIndex)
		{
			// The loading variable is created lazily as a temporary of the port's line type and
			// then reused on later visits.
			ElementVariable sourceVariable = portState.LoadingVariable ?? (portState.LoadingVariable = dataCompiler.CreateTemporaryVariable(port.TypeLine));
			if (portState.StoreVariable == null)
			{
				// The store variable duplicates the same index as the loading variable, so storing
				// and loading share one slot.
				portState.StoreVariable = new ElementVariable(sourceVariable.IndexVariable, sourceVariable.TypeVariable, FB.Duplicate)
				{
					IsNotDuplicateStackValue = true,
					RouteObstacleType = RouteObstacleType.Element
				};
			}
			
			return new ElementCopyFromVariableIndex(sourceVariable.IndexVariable, destinationVariableIndex);
		}
	}

	internal sealed class AnalyzerSchemeDefault : AnalyzerSchemeBase
	{
		/// <summary>
		/// Static, so analyses from all instances run one at a time, protecting the shared static
		/// state and variable index resets.
		/// </summary>
		private static readonly object _analyzeLock = new object();

		private readonly List<AnalyzerSchemeBase> _childrenAnalyzers;
		private readonly List<Macro> _macroes;
		private readonly CancellationToken _cancellationToken;

		protected override Element GetNextElement(PortConnection portNext)
		{
			// The port's owner element is two parent levels up; ports not owned by an element give
			// null and the caller skips them.
			Element destinationElement = portNext.ParentNode.ParentNode as Element;
			if (destinationElement == null)
			{
				return null;
			}

			if (destinationElement is ElementMacro macroElement)
			{
				ValidateMacroDocument(macroElement);
				AddMacro((Macro)macroElement.MacroDocument);
			}

			// The owner may map the port to another element, such as one inside a macro.
			return destinationElement.GetElementFromPort(portNext);
		}

		private static void ValidateMacroDocument(ElementMacro elementMacro)
		{
			if (elementMacro.MacroDocument is RecursiveMacro)
			{
				throw new CompilerException(string.Format(Resources.CompilerRecursionMessage, elementMacro.ToString()), new[] { elementMacro });
			}
			if (elementMacro.MacroDocument is ObsoleteMacro)
			{
				ScrollToElementCommand scrollToElementCommand = new ScrollToElementCommand(elementMacro);
				// The message differs depending on whether the macro element sits at top level or
				// inside another macro, and the scroll command lets the error navigate to it.
				string errorMessage = string.Format(elementMacro.GetRootElement() == null ? Resources.String146 : Resources.EditMacroToResolveConflict,
					scrollToElementCommand.GetHashCode());

				throw new CompilerException(errorMessage, new INode[] { elementMacro }, default(ClassError), scrollToElementCommand);
			}
		}

		private void AddMacro(Macro macro)
		{
			if (_macroes.IndexOf(macro) >= 0)
			{
				return;
			}

			// Variable indexes of a macro are reset only the first time it is met during this
			// analysis.
			ResetMacroVariables(macro);
			_macroes.Add(macro);
		}

		private static void ResetMacroVariables(DrawingDocument macro)
		{
			ResetVariableIndexes(macro);
		}

		internal AnalyzerSchemeDefault(DrawingDocument document, Generator generator, CancellationToken cancellationToken, BaseRule analysisRule = null, IList<AnalyzerSchemeBase> childrenAnalyzers = null)
			: base(document, generator, analysisRule)
		{
			// The child list is copied, so later changes to the caller's list do not affect this
			// analyzer.
			_childrenAnalyzers = new List<AnalyzerSchemeBase>(childrenAnalyzers ?? new AnalyzerSchemeBase[0]);
			_macroes = new List<Macro>();
			_cancellationToken = cancellationToken;
		}

		public override async Task<List<ProgramItem>> CreateProgramItemsAsync(bool isWritingProgram, Action<Element> callback = null)
		{
			List<ProgramItem> programItems = new List<ProgramItem>();
			ProgramCode program = _generator.CreateProgram();

			try
			{
				// Analysis runs on a thread-pool task; if the token is already cancelled the task
				// is cancelled and no program item is added.
				IList<IBuildingElement> buildingItem = await Task.Factory.StartNew(delegate
				{
					lock (_analyzeLock)
					{
						ResetVariableIndexes(_drawingDocument);
						return CreateListComponent(program, isWritingProgram, new DataCompiler(program), _cancellationToken, callback);
					}
				}, _cancellationToken, TaskCreationOptions.None, TaskScheduler.Default).WithAggregatedExceptions();
				programItems.Add(new ProgramItem(program, buildingItem, _drawingDocument.UniqueId));
			}
			finally
			{
				// Connector flashes are committed even when analysis fails.
				_drawingDocument.CommitConnectorsFlash();
			}
			
			// Child analyzers run one after another after this document, so their items follow
			// this document's item in the result.
			foreach (AnalyzerSchemeBase childAnalyzer in _childrenAnalyzers)
			{
				List<ProgramItem> proramItems = await childAnalyzer.CreateProgramItemsAsync(isWritingProgram, callback).WithAggregatedExceptions();
				programItems.AddRange(proramItems);
			}

			return programItems;
		}

		internal override void Analyze(IBuilderFacade buildingFacade)
		{

		}
	}
}
