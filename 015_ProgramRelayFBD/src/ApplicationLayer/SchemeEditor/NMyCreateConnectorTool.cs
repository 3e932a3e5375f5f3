/*
 * Connector-drawing tool for the scheme editor that builds routable connectors between ports. It
 * picks a feedback connector type when the hosting DrawingView's feedback tool is enabled, and a
 * plain connector otherwise. While a drag is not yet ready to connect, mouse-down and Ctrl key
 * presses append extra copies of the current end point to the preview. On a left release that is
 * ready to connect, the preview's points are captured into _points, a "Create connector" history
 * transaction is opened, and the base tool commits the connector through CreateElement. Activation
 * and deactivation set and clear the owner's status bar message.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public class NMyCreateConnectorTool : BaseCreateConnectorTool
    {
        private readonly IStatusBarOwner _mainForm;
        /// <summary>
        /// Filled only in ProcessMouseUp and read by CreateElement, so it holds the points of the
        /// last ready release and stays null before the first one.
        /// </summary>
        private List<NPointF> _points;

        public NMyCreateConnectorTool(IStatusBarOwner mainForm)
        {
            _mainForm = mainForm;
            this.SelectNewElement = false;
            this.AbortKey = Keys.Escape;
        }

        /// <summary>
        /// Lets other code highlight a single port through the base tool's HighlightPorts, passing
        /// null as the second argument.
        /// </summary>
        internal void HighlightPort(NPointPort port)
        {
            base.HighlightPorts(port, null);
        }

        public override void Activate()
        {
            // The tooltip is reset before the base tool activates, and the status message is set
            // only after activation.
            _mainForm.ResetControlTooltip();
            base.Activate();
            _mainForm.SetStatusMessage(Resources.String648);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _mainForm.ResetStatusMessage();
        }

        protected sealed override INDiagramElement CreateElement(bool preview)
        {
            //Для FBD
            var v = View as DrawingView;
            // A view that is null or not a DrawingView falls back to the plain Connector factory,
            // and so does a DrawingView whose FeedbackTool is disabled.
            NRoutableConnector connector = v is null || !v.FeedbackTool.Enabled
                ? Connector.Factory.Create(_points, fromPort, toPort, preview)
                : FeedBackConnector.Factory.Create(_points, fromPort, toPort, preview);
            // Any labels the factory added are removed, so new connectors start without labels.
            connector.Labels.RemoveAllChildren();
            connector.Protection = new NAbilities((AbilitiesMask)196610);
            connector.RouteObstacleType = (RouteObstacleType)1;

            return connector;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            // Bend points are added only while the tool is active and the drag is not yet ready to
            // connect.
            if (IsActive && !isReadyConnect)
            {
                AddIntermediatePoints(Preview as NRoutableConnector);
            }
            return base.ProcessMouseDown(e);
        }

        public sealed override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (IsActive && isReadyConnect)
                {
                    if (Preview is NRoutableConnector trackingPath)
                    {
                        // Distinct drops repeated points, including the duplicate pairs added by
                        // AddIntermediatePoints. If only two points remain, for example start
                        // (0,0) and end (10,0), the centre (5,0) is inserted twice, giving [start,
                        // centre, centre, end].
                        _points = trackingPath.Points.Distinct().ToList();

                        if (_points.Count == 2)
                        {
                            NLinePath linear = new(_points[0],
                                _points[1]);

                            _points.Insert(1, linear.Center);
                            _points.Insert(2, linear.Center);
                        }
                    }


                    DrawingDocument doc = Document as DrawingDocument;
                    // The history manager must be registered as a document service, otherwise an
                    // InvalidOperationException naming HistoryManager is thrown before anything is
                    // created.
                    var historyManager = (HistoryManager)doc.GetServiceOfType(typeof(HistoryManager));

                    if (historyManager is null)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound,
                                typeof(HistoryManager).Name
                            )
                        );
                    }

                    // The transaction is started before base.ProcessMouseUp, so the connector the
                    // base tool creates falls inside this group action.
                    historyManager.StartTransaction(new GroupAction("Create connector", Document));
                    
                    var processed = base.ProcessMouseUp(e);
                    // After creation, the feedback tool is stopped on every DrawingView of the
                    // document where it is enabled, so the next connector uses the plain factory
                    // until feedback is enabled again.
                    foreach (var view in doc.Views.OfType<DrawingView>()
                        .Where(view => view.FeedbackTool.Enabled))
                    {
                        view.FeedbackTool.Stop();
                    }
                    return processed;
                }
                else
                {
                    // A left release while inactive or not ready is reported as unhandled, and the
                    // base tool is not called.
                    return false;
                }
            }

            return base.ProcessMouseUp(e);
        }


        public override bool ProcessKeyDown(KeyEventArgs e)
        {
            // HasFlag matches any key combination that includes Ctrl, including pressing Ctrl
            // itself.
            if (e.KeyData.HasFlag(Keys.Control) && IsActive && !isReadyConnect)
            {
                AddIntermediatePoints(Preview as NRoutableConnector);
            }
            return base.ProcessKeyDown(e);
        }

        /// <summary>
        /// Appends two copies of the current end point, but only for a non-null preview whose
        /// endpoints lie on different shapes and whose absolute length is at least 2.5. A preview
        /// of length 1.0 gets no points.
        /// </summary>
        private void AddIntermediatePoints(NPolyPathShape connector)
        {
            if (connector is not null && GetFromShape() != GetToShape()
                && Math.Abs(connector.Length) >= 2.5)
            {
                var p = connector.EndPoint;
                connector.AddPoint(p);
                connector.AddPoint(p);
            }
        }


    }
}
