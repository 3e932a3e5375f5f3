/*
 * Drops variables dragged from a tree view onto the scheme as variable elements and can wire a
 * single one to a port under the cursor. CanDropOnEnter collects the dragged BaseVariableInfo
 * items into _variableInfos. CanDropOnOver hit-tests for a port, highlights a valid one and
 * records it in _connectingPort. Drop builds one element per variable, stacks them vertically at
 * the cursor, selects and grid-aligns them, and records any rebind changes as one history command.
 * The two fields are shared across the calls, so enter must come before over and drop, and Drop
 * clears both in its finally block.
 */
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal class DragDropVariableReferenceService : IDragDropElementService
    {
        private readonly IVariableElementFactory _elementFactory;
        private readonly IStoreVariableDragDropRebindService _storeVariableDragDropRebindService;
        private readonly StoreVariableRebindService _storeVariableRebindService;
        /// <summary>
        /// Holds the variables gathered at drag enter; a port connection is attempted only when it
        /// holds exactly one.
        /// </summary>
        private readonly List<BaseVariableInfo> _variableInfos = new List<BaseVariableInfo>();
        /// <summary>
        /// Holds the port under the cursor from the last drag-over that passed validation, or null
        /// when there is none.
        /// </summary>
        private PortConnection _connectingPort;
        /// <summary>
        /// Compared for equality with DragEventArgs.KeyState, where 4 is the Shift bit, so Shift
        /// combined with another key or button state does not match.
        /// </summary>
        internal const int ShiftKey = 4;

        public ServiceStatus Status { get; set; }

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException.
        /// </summary>
        public DragDropVariableReferenceService(IVariableElementFactory elementFactory, IStoreVariableDragDropRebindService storeVariableDragDropRebindService, StoreVariableRebindService storeVariableRebindService)
        {
            _elementFactory = elementFactory ?? throw new ArgumentNullException(nameof(elementFactory));
            _storeVariableDragDropRebindService = storeVariableDragDropRebindService ?? throw new ArgumentNullException(nameof(storeVariableDragDropRebindService));
            _storeVariableRebindService = storeVariableRebindService ?? throw new ArgumentNullException(nameof(storeVariableRebindService));
        }

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
            // The enclosing document view, if there is one, is suspended for the whole drop and
            // resumed in finally.
            var documentView = dragDropTargetTool.View
                .GetParents()
                .OfType<NDocumentView>()
                .FirstOrDefault();

            try
            {
                if (documentView != null)
                {
                    documentView.Suspend();
                }

                var drawingView = dragDropTargetTool.View;

                var view = drawingView as DrawingView;
                var toolConnector = view?.ToolConnector as NMyCreateConnectorTool;
                // Clears any port highlight that CanDropOnOver left before the elements are built.
                toolConnector?.HighlightPort(null);

                // Returning here still runs finally, which resumes the view and resets the shared
                // state.
                if (_variableInfos.Count == 0)
                {
                    return;
                }
                // Write mode is chosen by Shift on drop or by an output target port. In that mode
                // every variable is checked before anything is added, so one read-only service
                // variable throws and aborts the whole drop rather than leaving a partial set.
                var connectVariableToPort = (e.KeyState == ShiftKey || _connectingPort?.TypePort == PortType.Output);

                //Проверим все ли переменные можно записать в первую очередь
                foreach (var variableInfo in _variableInfos)
                {
                    if (connectVariableToPort)
                    {
                        if (CanWriteValueToVariable(variableInfo) == false)
                        {
                            throw new InvalidOperationException(Resources.CantCreateReadOnlyStoreVariable);
                        }
                    }
                }

                var pointInClient = dragDropTargetTool.View.PointToClient(Cursor.Position);
                var pointInWorld = drawingView.SceneToWorld.InvertPoint(new NPointF(pointInClient));

                // Batches the document changes until the matching EndUpdate below.
                drawingView.Document.BeginUpdate();

                var x = pointInWorld.X;
                var y = pointInWorld.Y;

                var addedElements = new List<INNode>();
                var historyService = (drawingView.Document as DrawingDocument)?.GetHistoryService() as HistoryManager;
                var rebindChanges = new List<StoreVariableRebindChange>();

                foreach (var varInfo in _variableInfos)
                {

                    var element = _elementFactory.CreateElementByVariableInfo(varInfo, connectVariableToPort);
                    // Centres each element on the current point; e.g. point (300, 200) and an 80
                    // by 30 element put its corner at (260, 185).
                    element.Location = new NPointF(
                        x - element.Width / 2,
                        y - element.Height / 2);

                    dragDropTargetTool.Document.ActiveLayer.AddChild(element);

                    // Handled rebinds are collected so they can be recorded as a single history
                    // entry after the loop.
                    var rebindChange = ReplaceElementDescriptor(element, varInfo);
                    if (rebindChange != null)
                    {
                        rebindChanges.Add(rebindChange);
                    }

                    addedElements.Add(element);

                    // Wiring happens only for a single dropped variable; with several, the port
                    // affects only the write-mode choice.
                    if (_connectingPort != null && _variableInfos.Count == 1)
                    {
                        ConnectToPort(element, dragDropTargetTool);
                    }

                    //разведем по вертикали элементы, дабы они не были наложены друг на друга
                    y += element.Height;

                }
                // The selection is replaced by exactly the new elements.
                drawingView.Selection.DeselectAll();

                foreach (var node in addedElements)
                {
                    // Each node is added to the selection, so all dropped elements stay selected.
                    drawingView.Selection.MultiSelect(node);
                }

                // Grid alignment runs after placement, so final positions may move slightly from
                // the cursor-based ones.
                drawingView.AlignToGrid(new NNodeList(addedElements.ToArray()));

                // History is recorded only when a HistoryManager exists and the rebind service
                // handled at least one element.
                if (historyService != null && rebindChanges.Count > 0 && drawingView.Document is DrawingDocument drawingDocument)
                {
                    historyService.Record(CreateStoreVariableRebindHistoryCommand(drawingDocument, rebindChanges));
                }

                drawingView.Document.EndUpdate();
            }
            finally
            {
                if (documentView != null)
                {
                    documentView.Resume();
                }
                // Resetting in finally lets the next drag start clean even after a failed drop.
                _connectingPort = null;
                _variableInfos.Clear();
            }
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            // Resetting first means a rejected drag leaves no stale variables or port from an
            // earlier one.
            _variableInfos.Clear();
            _connectingPort = null;

            var treeNode = e.NewValue.Data.GetData(typeof(NTreeNode)) as NTreeNode;
            if (treeNode is { Tag: BaseVariableInfo })
            {
                e.NewValue.Effect = DragDropEffects.Move;

                var treeView = treeNode.Host as NTreeViewEx;
                // If the dragged node belongs to a multi-selection, every selected node tagged
                // with a BaseVariableInfo is taken; otherwise only the dragged node is. E.g.
                // dragging one of three selected nodes adds three variables, while dragging an
                // unselected node adds one.
                if (treeView != null && treeView.SelectedNodes.Length > 1 && treeNode.Selected)
                {
                    _variableInfos.AddRange(treeView.SelectedNodes.OfType<NTreeNode>().Select(n => n.Tag as BaseVariableInfo).Where(i => i != null));
                }
                else
                {
                    _variableInfos.Add(treeNode.Tag as BaseVariableInfo);
                }
                e.Handled = true;
                return true;
            }
            return false;
        }

        public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            var point = dragDropTargetTool.View.PointToClient(Cursor.Position);

            // The first element in the hit list is treated as the candidate port.
            var elements = dragDropTargetTool.View.HitTestDocument(new NPointF(point), new NPortTypeFilter(true, true));

            // Port handling applies only to a DrawingView with the custom connector tool; any
            // other view accepts the drop as is.
            if (dragDropTargetTool.View is DrawingView view && view.ToolConnector is NMyCreateConnectorTool toolConnector)
            {
                // There are three cases. No hit allows a plain drop. A free or output port with
                // one valid variable becomes the target. Any other hit, such as an occupied input
                // port or several variables over a port, refuses the drop.
                if (elements.Count == 0)
                {
                    toolConnector.HighlightPort(null);
                    _connectingPort = null;
                    //после прокачки инструментов на зет индексы - по дефолту у диаграммы
                    //инструмент с индексом 4 будет попадать в OnDragOver с начало, дав нам 
                    //event из источника  перетаскивания
                    //по этому назначаем ручками ствойство Effect
                    e.NewValue.Effect = DragDropEffects.Move;
                }
                else if (elements.Count > 0
                      && elements[0] is PortConnection port
                      && (port.ConnectedPoints == null || port.ConnectedPoints.Count == 0 || port.TypePort == PortType.Output)
                      && _variableInfos.Count == 1 && CheckIfConnectionValid(port, _variableInfos[0]))
                {
                    //проверка что перетаскиваемая переменная не может быть записана, если порт выхода
                    toolConnector.HighlightPort(port);
                    e.NewValue.Effect = DragDropEffects.Move;//чтобы была другая иконка при подсветке порта
                    _connectingPort = port;
                }
                else
                {
                    toolConnector.HighlightPort(null);
                    _connectingPort = null;
                    e.NewValue.Effect = DragDropEffects.None;
                    return false;
                }
            }
            e.Handled = true;
            return true;
        }

        /// <summary>
        /// Only a ServiceVariableInfo with a read-only descriptor is unwritable; every other
        /// variable type counts as writable.
        /// </summary>
        private static bool CanWriteValueToVariable(BaseVariableInfo variable)
        {
            return !(variable is ServiceVariableInfo serviceVariable && serviceVariable.VariableDescriptor.IsReadOnly);
        }

        /// <summary>
        /// Moves the new element beside the target port, then adds a connector between the two
        /// ports and connects both plugs and the target port.
        /// </summary>
        private void ConnectToPort(NShape inserting, NDragDropTargetTool dragDropTargetTool)
        {
            var port = inserting.Ports.DefaultInwardPort;
            // This is the port's vertical offset inside the element; e.g. element Y 100 and port Y
            // 115 give 15, so the element's new Y is the target port's Y minus 15 and the ports
            // line up.
            var yCentr_offsetInShape = port.Location.Y - inserting.Location.Y;

            // The element is placed 10 to the right of an output port and 10 to the left of any
            // other port.
            inserting.Location = new NPointF(inserting.Location.X + (_connectingPort.TypePort == PortType.Output ? 10 : -10), _connectingPort.Location.Y - yCentr_offsetInShape);

            var connnector = Connector.Factory.Create(new List<NPointF> { _connectingPort.Location, port.Location }, _connectingPort, (PortConnection)port, false);

            dragDropTargetTool.View.Document.ActiveLayer.AddChild(connnector);

            connnector.StartPlug.Connect(inserting.Ports.DefaultInwardPort);
            connnector.EndPlug.Connect(_connectingPort);
            _connectingPort.Connect(inserting.Ports.DefaultInwardPort);
        }

        /// <summary>
        /// The rebind service is tried first, and a handled result returns its change for history.
        /// Otherwise a descriptor container gets the variable directly, and null means there is
        /// nothing to record.
        /// </summary>
        private StoreVariableRebindChange ReplaceElementDescriptor(Element element, BaseVariableInfo varInfo)
        {
            var rebindResult = _storeVariableDragDropRebindService.TryRebindVariable(element, varInfo);
            if (rebindResult.IsHandled)
            {
                return rebindResult.RebindChange;
            }

            if (element is IVariableDescriptorContainer container)
            {
                container.SetVariableDescriptor(null, varInfo);
            }
            return null;
        }

        private IHistoryCommand CreateStoreVariableRebindHistoryCommand(
            DrawingDocument drawingDocument,
            IEnumerable<StoreVariableRebindChange> rebindChanges)
        {
            // Changes that share a GroupUniqueId merge into one, running from the first change's
            // previous snapshot to the last change's current one; e.g. A to B then B to C becomes
            // A to C.
            var groupedChanges = rebindChanges
                .GroupBy(change => change.GroupUniqueId)
                .Select(group =>
                {
                    var first = group.First();
                    var last = group.Last();
                    return new StoreVariableRebindChange(first.PreviousSnapshot, last.CurrentSnapshot);
                })
                .ToArray();

            return new RestoreStoreVariableGroupRebindCommand(
                drawingDocument,
                _storeVariableRebindService,
                groupedChanges.Select(change => change.PreviousSnapshot),
                groupedChanges.Select(change => change.CurrentSnapshot));
        }

        /// <summary>
        /// Only an output port restricts the variable, since it writes into it, and read-only
        /// service variables are refused there. Any variable is valid for other port types.
        /// </summary>
        private static bool CheckIfConnectionValid(PortConnection port, BaseVariableInfo variable)
        {
            if (port.TypePort == PortType.Output)//writing into variable
            {
                return !(variable is ServiceVariableInfo serviceVariableInfo && serviceVariableInfo.VariableDescriptor.IsReadOnly);
            }
            return true;
        }
    }
}
