/*
 * Orders diagram nodes by the location of their bounds: smaller Y first, then smaller X when Y is
 * equal. One shared instance is used.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Dom;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Порядок блоков на схеме: сверху вниз, на одной высоте - слева направо.
    /// </summary>
    internal sealed class NodeCoordinatesComparer : IComparer<INNode>
    {
        public static NodeCoordinatesComparer Instance { get; } = new NodeCoordinatesComparer();

        private NodeCoordinatesComparer()
        {
        }

        public int Compare(INNode x, INNode y)
        {
            var first = (x as NModel)?.Bounds.Location;
            var second = (y as NModel)?.Bounds.Location;
            // A node that is not an NModel sorts after one that is, because false.CompareTo(true)
            // is -1. Two such nodes compare equal.
            if (first == null || second == null)
                return (first == null).CompareTo(second == null);

            var byY = first.Value.Y.CompareTo(second.Value.Y);
            return byY != 0 ? byY : first.Value.X.CompareTo(second.Value.X);
        }
    }
}
