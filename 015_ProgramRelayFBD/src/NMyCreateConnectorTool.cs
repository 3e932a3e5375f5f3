/*
 * Adapts Nevron's connector-creation tool to the program editor. The abstract base records the two
 * highlighted ports while a connector is dragged. It then rejects a connection from or to an INPUT
 * port that already has plugs, and a target with the same TypePort as the source. The derived tool
 * ignores mouse moves and presses while any document has a simulator enabled. It adds bend points
 * to the preview on mouse down or Control key. On a left release with two ports highlighted, it
 * opens a history transaction and stores the preview's distinct points for CreateElement, then
 * stops running feedback tools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.Serialization;

namespace ProgramRelayFBD
{
	[Serializable]
	public abstract class BaseCreateConnectorTool : NCreateConnectorTool
	{
		#region fields (static)
		private const float MAX_DISTANCE = 3f;
		#endregion

		#region fields (non-static)
		#region Fields (non-static) ISerializable
		#endregion

		#region NonSerialized
		/// <summary>
		/// Set by HighlightPorts. It is true only when two non-null, unequal ports are highlighted.
		/// ValidateToPort and the derived tool's mouse and key handlers read it.
		/// </summary>
		[NonSerialized]
		protected bool isReadyConnect;

		/// <summary>
		/// The source and target as last highlighted. Each is null when that port is not a
		/// PortConnection.
		/// </summary>
		[NonSerialized]
		protected PortConnection fromPort;

		[NonSerialized]
		protected PortConnection toPort;
		#endregion
		#endregion

		#region methods (non-static)

		#region Virtual methods
		/// <summary>
		/// Captures the port pair before delegating, so validation and CreateElement see the same
		/// ports the base tool highlights.
		/// </summary>
		protected sealed override void HighlightPorts(NPort port1, NPort port2)
		{
            isReadyConnect = port1 != null && port2 != null && !port1.Equals(port2);

			fromPort = port1 as PortConnection;
			toPort = port2 as PortConnection;

			base.HighlightPorts(port1, port2);
		}

		/// <summary>
		/// Calls the base implementation directly, bypassing the override, so isReadyConnect,
		/// fromPort and toPort keep their current values.
		/// </summary>
		internal void HighlightPort(NPort port)
		{
            base.HighlightPorts(port, null);
        }

		/// <summary>
		/// Any port passed here must be a PortConnection, because the direct cast throws for other
		/// types. Starting from an input that already has plugs is refused.
		/// </summary>
		protected sealed override bool ValidateFromPort(NPort port)
		{
			if (port == null ||
				((PortConnection)port).TypePort == PortConnection.Type.INPUT &&
				port.Plugs != null && port.Plugs.Count > 0)
				return false;

			return base.ValidateFromPort(port);
		}

		protected sealed override bool ValidateToPort(NPort port)
		{
			// A target is refused while the mouse's device point lies outside the view's bounds.
			var rectangle = base.View.Bounds;
			var mouseInfo = base.Controller.MouseInfo;
			var point = mouseInfo.DevicePoint.Round().ToPoint();
			//validate position point
			if (!rectangle.Contains(point)) { return false; }

			var portConnect = port as PortConnection;
			if (portConnect != null)
			{
				// Two cases are refused: an input with plugs, and a target whose TypePort matches
				// the source's. The second check applies only once two ports are highlighted and
				// fromPort is a PortConnection.
				var isInputSourcePort = (portConnect.TypePort == PortConnection.Type.INPUT &&
										 portConnect.Plugs != null && portConnect.Plugs.Count > 0);
				var isFromAndToPortTypeEquality = (isReadyConnect && fromPort != null && fromPort.TypePort == portConnect.TypePort);
				if (isInputSourcePort || isFromAndToPortTypeEquality) { return false; }
			}

			return base.ValidateToPort(port);
		}
		#endregion
		#endregion
	}
}

namespace ProgramRelayFBD
{
	/// <summary>
	/// Represents <see cref="Nevron.Diagram.WinForm.NCreateConnectorTool"/> specific for the program editor.
	/// </summary>
	[Serializable]
	public class NMyCreateConnectorTool : BaseCreateConnectorTool
	{
		private readonly IStatusBarOwner _mainForm;
		/// <summary>
		/// Bend points taken from the preview on a left release and passed to the factories in
		/// CreateElement. The field is null until the first such release.
		/// </summary>
		private List<NPointF> _points;

		/// <summary>
		/// Initializes a new instance of the <see cref="NMyCreateConnectorTool"/> class.
		/// </summary>
        public NMyCreateConnectorTool(IStatusBarOwner mainForm)
		{
		    _mainForm = mainForm;

			SelectNewElement = false;
			AbortKey = Keys.Escape;
		}

		/// <summary>
		/// Unlike the base class's HighlightPort, this goes through the override. As a result,
		/// isReadyConnect becomes false, fromPort is taken from this port and toPort is cleared.
		/// </summary>
		internal void HighlightPort(NPointPort port)
		{
			HighlightPorts(port, null);
		}

		public override void Activate()
		{
			base.Activate();
			// The status message stays for as long as the tool is active and is reset in
			// Deactivate.
			_mainForm.SetStatusMessage(ProgramRelayFBD.Properties.Resources.String648);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			_mainForm.ResetStatusMessage();
		}

		/// <summary>
		/// Processes mouse move.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			// IsSimulation is checked first, so the base handler never runs while a simulator is
			// enabled and the move is reported as unhandled.
			return !IsSimulation && base.ProcessMouseMove(e);
		}

		/// <summary>
		/// Driver-method.
		/// </summary>
		/// <param name="preview"></param>
		/// <returns></returns>
		protected sealed override INDiagramElement CreateElement(bool preview)
		{
			#region Get properties
			var diagram = base.View as DrawingView;
			#endregion
			// A FeedBackConnector is built when the drawing view's feedback tool is enabled;
			// otherwise a plain Connector is built. Both factories get the stored points and
			// ports.
			var connector = (diagram != null && diagram.FeedbackTool.Enabled)
				? (NRoutableConnector) FeedBackConnector.Factory.Create(_points, fromPort, toPort, preview)
				: (NRoutableConnector) Connector.Factory.Create(_points, fromPort, toPort, preview);

			// Every created connector, preview or final, loses its labels and gets the same
			// protection and routing settings.
			connector.Labels.RemoveAllChildren();
			connector.Protection = new NAbilities((AbilitiesMask)0x30002);
			connector.RouteObstacleType = (RouteObstacleType)1;

			return connector;
		}

		/// <summary>
		/// Processes mouse down.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			// While no second port is highlighted, each press adds bend points to the preview
			// before the base handles it.
			if (IsActive && !isReadyConnect) AddIntermediatePoints(Preview as NRoutableConnector);
			return !IsSimulation && base.ProcessMouseDown(e);
		}

		/// <summary>
		/// Processes mouse up.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public override sealed bool ProcessMouseUp(MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Left:
					// A left release without two highlighted ports returns false without calling
					// the base handler.
					if (!IsActive || !isReadyConnect) return false;

					var preview = Preview as NRoutableConnector;
					if (preview != null)
					{
						// Duplicate points are dropped. A two-point line gets its midpoint
						// inserted twice, so (0,0),(10,0) becomes (0,0),(5,0),(5,0),(10,0).
						_points = (preview).Points.Distinct().ToList();
						if (_points.Count == 2)
						{
							var baseLine = new NLinePath(_points[0], _points[1]);
							_points.Insert(1, baseLine.Center);
							_points.Insert(2, baseLine.Center);
						}
					}
					var doc = Document as DrawingDocument;

					// The document must provide a HistoryManager service; otherwise
					// InvalidOperationException is thrown before anything is created.
					var historyService = (Jalmenex.ExternalInterfaces.HistoryManager) doc.GetServiceOfType(typeof(Jalmenex.ExternalInterfaces.HistoryManager));
					if (historyService == null)
						throw new InvalidOperationException(String.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(Jalmenex.ExternalInterfaces.HistoryManager).Name));
					// The group action is started before the base handler creates the connector.
					historyService.StartTransaction(new Jalmenex.ExternalInterfaces.History.GroupAction("Create connector", Document));

					//Call default behaviour and obtain the result
					var result = base.ProcessMouseUp(e);

					// After creation, every document view with an enabled feedback tool has that
					// tool stopped.
					foreach (DrawingView view in doc.Views.OfType<DrawingView>().Where((view) => view.FeedbackTool.Enabled))
						view.FeedbackTool.Stop();

					return result;
				default: return base.ProcessMouseUp(e);
			}
		}

		/// <summary>
		/// Processes preview keyboard key.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public override bool ProcessKeyDown(KeyEventArgs e)
		{
			// Holding Control on a key press adds bend points the same way a mouse press does,
			// while no second port is highlighted.
			if (e.KeyData.HasFlag(Keys.Control) && IsActive && !isReadyConnect)
			{
				AddIntermediatePoints(Preview as NRoutableConnector);
			}
			return base.ProcessKeyDown(e);
		}

		#region Methods (private)
		private void AddIntermediatePoints(NPolyPathShape connector)
		{
			// Nothing is added when there is no preview, when both ends are on the same shape, or
			// when the length is under 2.5. Otherwise two copies of the current end point are
			// appended.
			if (connector == null || GetFromShape() == GetToShape() || Math.Abs(connector.Length) < 2.5f) { return; }
			connector.AddPoint(connector.EndPoint);
			connector.AddPoint(connector.EndPoint);
		}
		#endregion
        #region Properties (private)
        private bool IsSimulation
        {
            get
            {
                var mainForm = _mainForm as IFormView;
                // Returns false when the main form is not an IFormView. Otherwise it asks the
                // presenter whether any open document has a simulator enabled.
                return mainForm?.Presenter.AnySimulatorEnabled(mainForm.DockManager.DocumentManager.Documents) ?? false;
            }
        }
        #endregion
    }
}
