using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Dom;

namespace ProgramRelayFBD
{
    internal static partial class ExtensionMethods
    {
        /// <summary>
        /// The controls that hold the control, the nearest first.
        /// </summary>
        public static IEnumerable<Control> GetParents(this Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }

        /// <summary>
        /// The node and the nodes that hold it, the nearest first.
        /// </summary>
        public static IEnumerable<INNode> GetSelfAndParentNodes(this INNode node)
        {
            for (var current = node; current != null; current = current.ParentNode)
            {
                yield return current;
            }
        }
    }
}
