/*
 * Orders diagram elements by z-order values looked up through each element's unique id in a
 * dictionary the caller supplies. The dictionary is stored by reference. A null element, or an id
 * missing from the dictionary, compares equal to anything.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
public sealed class DiagramNodeZOrderComparer : IComparer<NDiagramElement>
{
    public DiagramNodeZOrderComparer(IDictionary<Guid, int> nodeZOrders)
    {
        _nodeZOrders = nodeZOrders ?? throw new ArgumentNullException(nameof(nodeZOrders));
    }

    public int Compare(NDiagramElement? x, NDiagramElement? y)
    {
        if (x == null || !_nodeZOrders.TryGetValue(x.UniqueId, out var xZOrder) ||
            y == null || !_nodeZOrders.TryGetValue(y.UniqueId, out var yZOrder))
        {
            return 0;
        }

        return xZOrder.CompareTo(yZOrder);
    }
        
    private readonly IDictionary<Guid, int> _nodeZOrders;
}
