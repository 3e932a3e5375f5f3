/*
 * Builds a tree from usage paths. Each usage's Path lists node texts from root to leaf, and nodes
 * are shared by their joined prefix, so usages with a common start merge under one branch. The
 * returned collection holds only the root nodes. A usage's ShowUsageCommand goes into the Tag of
 * the node for its full path.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
    public sealed class UsagesPanelTreeNodesFactory
    {
        public static ICollection<NTreeNode> FromUsages(IEnumerable<UsageData> usages)
        {
            var nodes = new Dictionary<string, NTreeNode>();
            var root = new List<NTreeNode>();

            foreach (var usage in usages)
            {
                NTreeNode lastItem = null;
                for (var i = 1; i <= usage.Path.Length; ++i)
                {
                    // The key is the prefix joined with "/": for Path {A, B, C} the keys are A,
                    // A/B and A/B/C.
                    var path = string.Join("/", usage.Path.Take(i));
                    if (!nodes.TryGetValue(path, out var item))
                    {
                        item = new NTreeNode
                        {
                            Text = usage.Path[i - 1]
                        };

                        nodes.Add(path, item);

                        lastItem?.Nodes.Add(item);

                        if (i == 1)
                        {
                            root.Add(item);
                        }
                    }

                    lastItem = item;
                }

                if (usage.ShowUsageCommand != null)
                {
                    // A later usage with the same full path overwrites the earlier Tag.
                    nodes[string.Join("/", usage.Path)].Tag = usage.ShowUsageCommand;
                }
            }

            return root;
        }
    }
}
