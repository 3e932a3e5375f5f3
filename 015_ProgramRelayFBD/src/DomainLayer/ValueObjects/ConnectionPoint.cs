/*
 * Identifies one port on a diagram element by the element and the port's Guid, and finds the port
 * again on each call by searching the element's port nodes.
 */
using System;
using System.Linq;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.ValueObjects
{
    public class ConnectionPoint
    {
        private readonly Element _element;
        private readonly Guid _elementPortId;

        public Element ConnectionElement
        {
            get
            {
                return _element;
            }
        }

        public Guid ConnectionPortId
        {
            get
            {
                return _elementPortId;
            }
        }

        public PortConnection GetConnection()
        {
            // First throws InvalidOperationException when no PortConnection has this Guid, so
            // IsInputConnectionPoint throws in that case too.
            return ConnectionElement.Ports.Nodes.OfType<PortConnection>().First(p => p.UniqueId.Equals(_elementPortId));
        }

        public bool IsInputConnectionPoint()
        {
            return GetConnection().TypePort == PortType.Input;
        }

        public ConnectionPoint(Element element, Guid portId)
        {
            _element = element;
            _elementPortId = portId;
        }
    }
}
