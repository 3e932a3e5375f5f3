/*
 * Builds a routable connector through the given points between two port connections. The preview
 * flag is passed to the implementation.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using NRoutableConnector = Nevron.Diagram.NRoutableConnector;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IConnectorFactory
{
	NRoutableConnector Create(IList<NPointF> points, PortConnection fromPort, PortConnection toPort, bool preview);
}
