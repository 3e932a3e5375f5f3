/*
 * Drops references to variables dragged from a tree onto the diagram. CanDropOnEnter accepts only
 * tree nodes tagged with a BaseVariableInfo and remembers that variable. CanDropOnOver hit-tests
 * ports under the cursor and remembers a port that may be connected. Drop creates an input or
 * output element through the factory, centres it on the cursor, snaps it to the grid and, if a
 * port was remembered, wires it with a connector. Both fields are cleared at each enter and at the
 * end of each drop, and drops are refused while the simulator is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal class DragDropVariableReferenceService : IDragDropElementService
    {
        #region Constants

        /// <summary>
        /// Compared with DragEventArgs.KeyState, where 4 is the Shift flag. Equality means Shift is
        /// held with no other key or mouse-button flag set.
        /// </summary>
        internal const int ShiftKey = 4;

        #endregion

        #region Fields

        private readonly IVariableElementFactory _elementFactory;
        /// <summary>
        /// Set by CanDropOnEnter. Null means the current drag carries no variable, and Drop then
        /// adds nothing.
        /// </summary>
        private BaseVariableInfo _variableInfo;
        /// <summary>
        /// Port under the cursor that CanDropOnOver accepted; on drop the new element is connected
        /// to it.
        /// </summary>
        private PortConnection _connectingPort;

        #endregion

        #region Constructors

        public DragDropVariableReferenceService(IVariableElementFactory elementFactory)
        {
            _elementFactory = elementFactory;
        }

        #endregion

        #region Interface Implementations

        #region IDragDropElementService

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
            // Document view that hosts the diagram, if there is one. It is suspended during the
            // drop and resumed in finally, even when the drop throws.
            var docPanelParent = dragDropTargetTool.View
                                                   .GetParents()
                                                   .OfType<NDocumentView>()
                                                   .FirstOrDefault();
            try
            {
                docPanelParent?.Suspend();

                var view = dragDropTargetTool.View;
                if (view is DrawingView drawingView &&
                    drawingView.ToolConnector is NMyCreateConnectorTool tool)
                {
                    // Clears the port highlight left by CanDropOnOver before the drop continues.
                    tool.HighlightPort(null);
                }

                if (_variableInfo == null)
                {
                    return;
                }

                // An output element is made when Shift is the only key state, or when the
                // remembered port is an output port.
                var isOutput = e.KeyState == ShiftKey || _connectingPort?.TypePort == PortType.Output;
                if (isOutput && !CanWriteValueToVariable(_variableInfo))
                {
                    // A read-only service variable cannot become an output element; the finally
                    // block still resets the drag state.
                    throw new InvalidOperationException(Resources.CantCreateReadOnlyStoreVariable);
                }

                var locationClient = view.PointToClient(Cursor.Position);
                var worldPoint = view.SceneToWorld.InvertPoint(new NPointF(locationClient));
                var element = _elementFactory.CreateElementByVariableInfo(_variableInfo, isOutput);

                // Positioning, layer insertion, grid alignment and connection all happen inside
                // one document update.
                view.Document.BeginUpdate();

                // Centres the element on the cursor. Example: a 60×30 element dropped at world
                // point (200, 100) gets Location (170, 85).
                element.Location =
                    new NPointF(worldPoint.X - element.Width / 2, worldPoint.Y - element.Height / 2);
                dragDropTargetTool.Document.ActiveLayer.AddChild(element);

                // Only elements whose property implements IVariableDescription are bound to the
                // dragged variable.
                if (element.Property is IVariableDescription variableDescription)
                {
                    variableDescription.VariableDescriptor = _variableInfo;
                }

                {
                    var batchLayout = new NBatchLayout(dragDropTargetTool.Document, new NNodeList {element});
                    var gridOrigin = view.Grid.Origin;
                    var usedCellSize = view.Grid.GetUsedCellSize();
                    if (batchLayout.CanAlignToGrid(gridOrigin, usedCellSize, false))
                    {
                        batchLayout.AlignToGrid(gridOrigin, usedCellSize, false);
                    }
                }

                // Connection comes after grid alignment because ConnectToPort moves the element
                // again, relative to the port.
                if (_connectingPort != null)
                {
                    ConnectToPort(element, dragDropTargetTool);
                }

                view.Document.EndUpdate();
            }
            finally
            {
                docPanelParent?.Resume();
                // Resets state for the next drag whether the drop succeeded, returned early or
                // threw.
                _connectingPort = null;
                _variableInfo = null;
            }
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            // Clears what the previous drag left behind, so a refused drag cannot reuse an old
            // variable or port.
            _variableInfo = null;
            _connectingPort = null;
            if (dragDropTargetTool.View is DrawingView drawingView && drawingView.IsEnabledSimulator)
            {
                return false;
            }

            // The data is read in the NTreeNode format, but it must be an NLightUIObject whose Tag
            // is a BaseVariableInfo; anything else is refused.
            if (e.NewValue.Data.GetData(typeof(NTreeNode)) is NLightUIObject nLightUIObject &&
                nLightUIObject.Tag is BaseVariableInfo variableInfo)
            {
                e.NewValue.Effect = DragDropEffects.Move;
                _variableInfo = variableInfo;
                e.Handled = true;
                return true;
            }

            return false;
        }

        public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            var view = dragDropTargetTool.View;
            var posCursor = view.PointToClient(Cursor.Position);
            // The port filter limits the hit test to ports under the cursor, and only the first
            // hit is considered below.
            var hitPoints = view.HitTestDocument(new NPointF(posCursor), new NPortTypeFilter(true, true));

            // Without the custom connector tool, no port logic runs and the drag is accepted
            // anywhere.
            if (view is DrawingView drawingView && drawingView.ToolConnector is NMyCreateConnectorTool tool)
            {
                if (drawingView.IsEnabledSimulator)
                {
                    return false;
                }

                // With no port under the cursor, the element can still be dropped freely, just
                // without a connection.
                if (hitPoints.Count == 0)
                {
                    tool.HighlightPort(null);
                    _connectingPort = null;
                    e.NewValue.Effect = DragDropEffects.Move;
                }
                else
                {
                    // A port is accepted when it has no connections yet or is an output port, even
                    // one already connected, and the variable also passes CheckIfConnectionValid.
                    if (hitPoints.Count > 0 && hitPoints[0] is PortConnection port &&
                        (port.ConnectedPoints == null || port.ConnectedPoints.Count == 0 ||
                         port.TypePort == PortType.Output) &&
                        CheckIfConnectionValid(port, _variableInfo))
                    {
                        tool.HighlightPort(port);
                        e.NewValue.Effect = DragDropEffects.Move;
                        _connectingPort = port;
                    }
                    else
                    {
                        // Any other port blocks the whole drop, not just the connection.
                        tool.HighlightPort(null);
                        _connectingPort = null;
                        e.NewValue.Effect = DragDropEffects.None;
                        return false;
                    }
                }
            }

            e.Handled = true;
            return true;
        }

        #endregion

        #endregion

        #region Add element to scheme

        private bool CanWriteValueToVariable(BaseVariableInfo variable)
        {
            // Only service variables can be read-only here; any other BaseVariableInfo counts as
            // writable.
            return !(variable is ServiceVariableInfo serviceVariableInfo) ||
                   !serviceVariableInfo.VariableDescriptor.IsReadOnly;
        }

        /// <summary>
        /// Places the new element beside the target port and links them: 10 units right of an
        /// output port or 10 left of an input port, with the element's inward port level with the
        /// target port. Example: if the inward port sits 15 below the element's top and the target
        /// port is at Y=200, the element's top goes to 185.
        /// </summary>
        private void ConnectToPort(NShape inserting, NDragDropTargetTool dragDropTargetTool)
        {
            var port = inserting.Ports.DefaultInwardPort;
            var offsetX = _connectingPort.TypePort == PortType.Output ? 10 : -10;
            var offsetY = port.Location.Y - inserting.Location.Y;
            inserting.Location = new NPointF(inserting.Location.X + offsetX,
                _connectingPort.Location.Y - offsetY);
            var newConnector = Connector.Factory.Create(
                new List<NPointF> {_connectingPort.Location, port.Location}, _connectingPort,
                (PortConnection) port, false);
            // The connector is added to the active layer before its plugs are attached.
            dragDropTargetTool.View.Document.ActiveLayer.AddChild(newConnector);
            newConnector.StartPlug.Connect(inserting.Ports.DefaultInwardPort);
            newConnector.EndPlug.Connect(_connectingPort);
            // The target port also records the inward port directly, in addition to the
            // connector's plugs.
            _connectingPort.Connect(inserting.Ports.DefaultInwardPort);
        }

        private static bool CheckIfConnectionValid(PortConnection port, BaseVariableInfo variable)
        {
            // Only output ports are checked: an output port paired with a read-only service
            // variable is refused. Input ports accept any variable, and a null variable also
            // passes.
            return !(port.TypePort == PortType.Output &&
                     variable is ServiceVariableInfo serviceVariableInfo) ||
                   !serviceVariableInfo.VariableDescriptor.IsReadOnly;
        }

        #endregion
    }
}
