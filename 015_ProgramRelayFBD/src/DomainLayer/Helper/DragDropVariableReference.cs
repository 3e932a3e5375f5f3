/*
 * Handles dropping a variable dragged from a tree onto the diagram. CanDropOnEnter stores the
 * variable carried in the tree node's tag. CanDropOnOver hit-tests ports under the cursor,
 * highlights a free or output port the variable may attach to, and remembers that port. Drop
 * builds the element through the factory, centres it on the cursor, snaps it to the grid and wires
 * it to the remembered port. Both stored fields are cleared after every drop, so each drag must
 * start with enter again, and enter refuses while the simulator is enabled.
 */
namespace ProgramRelayFBD.DomainLayer.Helper
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Nevron.Diagram;
	using Nevron.Diagram.Batches;
	using Nevron.Diagram.Filters;
	using Nevron.Diagram.WinForm;
	using Nevron.Dom;
	using Nevron.GraphicsCore;
	using Nevron.UI.WinForm.Controls;
	using Nevron.UI.WinForm.Docking;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.MessageBox;
	using ProgramRelayFBD.DomainLayer.Interfaces;
	using ProgramRelayFBD.Models;

	class DragDropVariableReference : IDragDropElementStrategy
	{
		
		#region Fields
		/// <summary>
		/// Value 4 is the Shift bit of DragEventArgs.KeyState; Drop tests KeyState for equality, so
		/// Shift must be the only key or button held.
		/// </summary>
		internal const int ShiftKey = 1 << 2;

		private readonly NMyDragDropTargetTool _dragDropTool;
		private readonly IVariableElementFactory _elementFactory;
		private BaseVariableInfo _variableInfo;
		/// <summary>
		/// Port under the cursor at the last drag-over that passed the checks; null means the
		/// dropped element stands alone.
		/// </summary>
		private PortConnection _connectingPort;
		#endregion
		#region Constructors

		public DragDropVariableReference(NMyDragDropTargetTool dragDropTool, IVariableElementFactory elementFactory)
		{
			_dragDropTool = dragDropTool;
			_elementFactory = elementFactory;
		}

		#endregion
		#region Methods
		public bool Drop(DragEventArgs e)
		{
			// The enclosing document panel is suspended for the whole drop and resumed in finally,
			// even when the drop is refused or throws.
			var dockPanel = (_dragDropTool.View.GetParents().OfType<NDocumentView>()).FirstOrDefault();
			try
			{
				if (dockPanel != null)
					dockPanel.Suspend();

				var view = _dragDropTool.View;

				var drawingView = view as DrawingView;
				if (drawingView != null)
				{
					// Clears the port highlight left by CanDropOnOver before any early return.
					var createConnectorTool = drawingView.ToolConnector as NMyCreateConnectorTool;
					if (createConnectorTool != null)
						createConnectorTool.HighlightPort(null);
				}

				if (_variableInfo == null)
					return false;

				// Creation is delayed when Shift alone is held or the target is an output port;
				// this path needs a writable variable, so a read-only service variable is refused
				// with a message.
				bool delayCreation = e.KeyState == ShiftKey || (_connectingPort != null && _connectingPort.TypePort == PortType.Output);
				if (delayCreation && !CanWriteValueToVariable(_variableInfo))
				{
					MessageBoxEx.Show(
						Program.MainForm,
						Properties.Resources.CantCreateReadOnlyStoreVariable,
						Brand.Current.AppTitle,
						MessageBoxButtons.OK,
						NSystemImages.Exclamation);
					return false;
				}

				Point point = view.PointToClient(Cursor.Position);
				NPointF worldPoint = view.SceneToWorld.InvertPoint(new NPointF(point));

				Element element = _elementFactory.CreateElementByVariableInfo(_variableInfo, delayCreation);

				view.Document.BeginUpdate();
				// Location is the top-left corner, so subtracting half the size centres the
				// element; a 40x20 element dropped at (100, 50) lands at (80, 40).
				element.Location = new NPointF(worldPoint.X - (element.Width / 2), worldPoint.Y - (element.Height / 2));
				_dragDropTool.Document.ActiveLayer.AddChild(element);

				var variableDescriptor = element.Property as IVariableDescription;
				if (variableDescriptor != null)
					variableDescriptor.VariableDescriptor = _variableInfo;

				// Snaps only the new element, and only when the batch reports that alignment is
				// possible.
				var batch = new NBatchLayout(_dragDropTool.Document, new NNodeList(new INNode[] { element }));
				NPointF gridOrigin = view.Grid.Origin;
				NSizeF cellSize = view.Grid.GetUsedCellSize();

				if (batch.CanAlignToGrid(gridOrigin, cellSize, false))
					batch.AlignToGrid(gridOrigin, cellSize, false);

				// Runs after snapping, so the repositioning in ConnectToPort replaces the
				// grid-aligned location.
				if (_connectingPort != null)
					ConnectToPort(element);

				view.Document.EndUpdate();
				return true;
			}
			catch (Exception)
			{
				MessageBoxEx.Show(
					Properties.Resources.DragDropVariableReferenceUnknownException,
					Properties.Resources.UnknownError,
					MessageBoxButtons.OK,
					NSystemImages.Error);
				return false;
			}
			finally
			{
				if (dockPanel != null)
					dockPanel.Resume();

				// With both fields cleared, a later drop without a fresh enter is refused by the
				// null check.
				_connectingPort = null;
				_variableInfo = null;
			}
		}


		public bool CanDropOnEnter(DragEventArgs e)
		{
			// Resets state left by an earlier drag that never reached Drop.
			_variableInfo = null;
			_connectingPort = null;

			var drawingView = _dragDropTool.View as DrawingView;
			if (drawingView != null && drawingView.IsEnabledSimulator)
				return false;

			// Only a tree node whose tag is a BaseVariableInfo is accepted; anything else leaves
			// the fields null.
			var drag = e.Data.GetData(typeof(NTreeNode)) as NLightUIObject;
			if (drag != null)
			{
				var variableInfo = drag.Tag as BaseVariableInfo;
				if (variableInfo != null)
				{
					e.Effect = DragDropEffects.Move;
					_variableInfo = variableInfo;
					return true;
				}
			}
			return false;
		}

		public bool CanDropOnOver(DragEventArgs e)
		{
			Point point = _dragDropTool.View.PointToClient(Cursor.Position);
			// The filter limits the hit test to ports; only the first port found is considered.
			NNodeList list = _dragDropTool.View.HitTestDocument(new NPointF(point), new NPortTypeFilter(true, true));

			var drawingView = _dragDropTool.View as DrawingView;
			if (drawingView != null)
			{
				var createConnectorTool = drawingView.ToolConnector as NMyCreateConnectorTool;
				if (createConnectorTool != null)
				{
					if (drawingView.IsEnabledSimulator)
						return false;

					if (list.Count == 0)
					{
						createConnectorTool.HighlightPort(null);

						_connectingPort = null;
						e.Effect = DragDropEffects.Move;
					}
					else if (list.Count > 0)
					{
						var port = list[0] as PortConnection;
						// A port qualifies when it has no connections yet or is an output port,
						// and the variable is allowed on it.
						if (port != null && (port.ConnectedPoints == null || port.ConnectedPoints.Count == 0 || port.TypePort == PortType.Output)
							&& CheckIfConnectionValid(port, _variableInfo))
						{
							createConnectorTool.HighlightPort(port);
							e.Effect = DragDropEffects.Move;

							_connectingPort = port;
						}
						else
						{
							createConnectorTool.HighlightPort(null);

							_connectingPort = null;
							e.Effect = DragDropEffects.None;
							return false;
						}
					}
				}
			}

			// Also reached when the view is not a DrawingView with the custom connector tool,
			// leaving the connection state untouched.
			return true;
		}

		/// <summary>
		/// Only service variables can be read-only; every other variable type counts as writable.
		/// </summary>
		private bool CanWriteValueToVariable(BaseVariableInfo variable)
		{
			var localVariable = variable as ServiceVariableInfo;
			if (localVariable != null)
				return !localVariable.VariableDescriptor.IsReadOnly;

			return true;
		}

		private void ConnectToPort(NShape inserting)
		{
			// deltaY is the inward port's offset from the shape's top; with a target port at Y 200
			// and an offset of 12 the shape moves to Y 188, and it also shifts 10 units right of
			// an output port or 10 left otherwise.
			NPort relevantPort = inserting.Ports.DefaultInwardPort;
			float deltaY = relevantPort.Location.Y - inserting.Location.Y;

			inserting.Location = new NPointF(inserting.Location.X + (_connectingPort.TypePort == PortType.Output ? 10 : -10), _connectingPort.Location.Y - deltaY);
			// The point list runs from the target port to the new port, while the plugs attach
			// start to the new element's inward port and end to the target port; the target port
			// is then linked as well.
			var connector = Connector.Factory.Create(new List<NPointF>
			 {
				 _connectingPort.Location,
				 relevantPort.Location
			 },
			 _connectingPort,
			 (PortConnection)relevantPort,
			 false);
			_dragDropTool.View.Document.ActiveLayer.AddChild(connector);
			connector.StartPlug.Connect(inserting.Ports.DefaultInwardPort);
			connector.EndPlug.Connect(_connectingPort);
			_connectingPort.Connect(inserting.Ports.DefaultInwardPort);
		}

		/// <summary>
		/// Applies the read-only check only for output ports; input ports accept any variable.
		/// </summary>
		private static bool CheckIfConnectionValid(PortConnection port, BaseVariableInfo variable)
		{
			if (port.TypePort == PortType.Output)
			{
				var variableInfo = variable as ServiceVariableInfo;
				if (variableInfo != null)
					return !variableInfo.VariableDescriptor.IsReadOnly;
			}

			return true;
		}
		#endregion
	}
}
