/*
 * An immutable snapshot of a load element. It holds an element snapshot, the Fb variable index and
 * the guids of the connected elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementLoadFbSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }
        public int FbVariableIndex { get; }
        public Guid[] ConnectedElements { get; }

        public ElementLoadFbSnapshot(ElementSnapshot elementSnapshot, int fbVariableIndex, IEnumerable<Guid> connectedElements)
        {
            ElementSnapshot = elementSnapshot;
            FbVariableIndex = fbVariableIndex;
            // The guids are copied into an array, so later changes to the passed sequence do not
            // reach the snapshot.
            ConnectedElements = connectedElements.ToArray();
        }
    }
}
