/*
 * Base class for the scheme editor's connector-drawing tool. HighlightPorts records the two ports
 * the pointer currently marks. The validation methods use those ports to refuse a link that starts
 * at an occupied input, ends at an occupied input, joins two ports of the same kind, or ends while
 * the pointer is outside the view. Every port passed to ValidateFromPort must be a PortConnection,
 * because the method casts it directly.
 */
#nullable enable

using System;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public abstract class BaseCreateConnectorTool : NCreateConnectorTool
    {
        #region Fields

        #region Constants

        private const float MAX_DISTANCE = 3f;//максимальное расстояние между функциональными элементами на схеме

        #endregion Constants

        [NonSerialized]
        protected bool isReadyConnect;

        [NonSerialized]
        protected PortConnection? fromPort;

        [NonSerialized]
        protected PortConnection? toPort;

        #endregion Fields

        #region Methods

        /// <summary>
        /// With no nearby port, the tool clears the highlight and turns off, unless it is already
        /// off or a drawing is active. With a port, it turns on only if it is off and idle, so an
        /// enabled tool near a port is left as it is.
        /// </summary>
        public void EnableOrDisableByNearestPort(NPort port)
        {
            bool enabled = Enabled;

            if (port is null)
            {
                if (!enabled || IsActive) return;
                HighlightPort(null!);
                Enabled = false;
            }
            else
            {
                if (!enabled && !IsActive)
                {
                    Enabled = true;
                }
            }
        }

        protected sealed override void HighlightPorts(NPort port1, NPort port2)
        {
            // Ready only when both ends exist and differ; for example, hovering the start port as
            // its own end gives false.
            isReadyConnect = port1 is not null && port2 is not null && !port1.Equals(port2);
            // The as-casts give null for ports of another type, and ValidateToPort then treats
            // that as no start port.
            fromPort = port1 as PortConnection;
            toPort = port2 as PortConnection;

            base.HighlightPorts(port1, port2);
        }

        internal void HighlightPort(NPort port)
        {
            // Passes null as the second port so one port is highlighted, and this leaves
            // isReadyConnect and the stored ports unchanged.
            base.HighlightPorts(port, null!);
        }

        protected sealed override bool ValidateFromPort(NPort port)
        {
            // An input port that already has a plug cannot start a new link.
            if (port is null
                || ((PortConnection)port).TypePort == PortType.Input && port.Plugs is not null && port.Plugs.Count > 0)
            {
                return false;
            }

            return base.ValidateFromPort(port);
        }

        protected sealed override bool ValidateToPort(NPort port)
        {
            if (!View.ClientRectangle.Contains(Controller.MouseInfo.DevicePoint.Round().ToPoint())) return false;

            PortConnection? newFromPort = port as PortConnection;
            if (newFromPort is not null)
            {
                var isOutwardNotFreePort = newFromPort.TypePort == PortType.Input
                                           && newFromPort.Plugs is not null && newFromPort.Plugs.Count > 0;
                // Once a start port is recorded, a link between two ports of the same kind is
                // refused, such as input to input.
                var isOutwardToNotward = isReadyConnect && fromPort is not null && fromPort.TypePort == newFromPort.TypePort;

                if (isOutwardNotFreePort || isOutwardToNotward)
                {
                    return false;
                }
            }

            return base.ValidateToPort(port);
        }
        #endregion Methods
    }
}
