/*
 * Drives TreeViewDragDrop with synthetic mouse events and checks where a dropped node lands. Each
 * drag presses in the middle of one row, moves, and releases just inside the upper edge of another
 * row. The dragged node must then sit before the target, whether the two share a parent, have
 * different parents, or are top-level nodes.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.Vizualization;
using Nevron.UI.WinForm.Controls;
using Xunit;

namespace Jalmenex.Vizualization.Tests
{
    public class TreeViewDragDropTests
    {
        // Rows are 18 pixels high: the root at 0, then A, B, C and D.
        private sealed class MouseTree : TreeViewDragDrop
        {
            /// <summary>
            /// Calls the protected handlers directly, in the order a real drag produces them. The x
            /// value stays fixed, so only the y values decide which rows are hit.
            /// </summary>
            public void Drag(int fromY, int toY)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 60, fromY, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 60, toY, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 60, toY, 0));
            }
        }

        [Theory]
        [InlineData("D", "B", "A D B C")]
        [InlineData("A", "C", "B A C D")]
        public void Drop_OnTheUpperEdgeOfANode_MovesTheDraggedNodeBeforeIt(string dragged, string target, string expected)
        {
            using (var tree = new MouseTree { Size = new Size(200, 200) })
            {
                var root = new NTreeNode("root");
                root.Nodes.AddRange(new[] { "A", "B", "C", "D" }.Select(text => new NTreeNode(text)).ToArray());
                tree.Nodes.Add(root);
                root.Expand();
                // Gives a child's top edge: A at index 0 is at 18 * 1 = 18, and D at 18 * 4 = 72.
                int Row(string text) => 18 * (1 + root.Nodes.IndexOf(root.Nodes.First(n => n.Text == text)));

                // For D onto B the press is at 72 + 9 = 81 and the drop at 36 + 1 = 37, which
                // gives A D B C.
                tree.Drag(Row(dragged) + 9, Row(target) + 1);

                Assert.Equal(expected, string.Join(" ", root.Nodes.Select(n => n.Text)));
            }
        }

        [Fact]
        public void Drop_OfANodeFromAnotherParent_MovesItBeforeTheTarget()
        {
            using (var tree = new MouseTree { Size = new Size(200, 200) })
            {
                var first = new NTreeNode("first");
                first.Nodes.AddRange(new[] { "A", "B", "C", "D" }.Select(text => new NTreeNode(text)).ToArray());
                var second = new NTreeNode("second");
                second.Nodes.AddRange(new[] { "X", "Y" }.Select(text => new NTreeNode(text)).ToArray());
                tree.Nodes.AddRange(new[] { first, second });
                first.Expand();
                second.Expand();

                // Rows are measured with GetItemRect here, because two expanded parents shift
                // where the children are drawn.
                tree.Drag(tree.GetItemRect(second.Nodes[0]).Y + 9, tree.GetItemRect(first.Nodes[2]).Y + 1);

                Assert.Equal("A B X C D", string.Join(" ", first.Nodes.Select(n => n.Text)));
                Assert.Equal("Y", string.Join(" ", second.Nodes.Select(n => n.Text)));
            }
        }

        [Fact]
        public void Drop_OfATopLevelNode_MovesItAmongTheTopLevelNodes()
        {
            using (var tree = new MouseTree { Size = new Size(200, 200) })
            {
                tree.Nodes.AddRange(new[] { "A", "B", "C", "D" }.Select(text => new NTreeNode(text)).ToArray());

                tree.Drag(tree.GetItemRect(tree.Nodes[3]).Y + 9, tree.GetItemRect(tree.Nodes[1]).Y + 1);

                Assert.Equal("A D B C", string.Join(" ", tree.Nodes.Select(n => n.Text)));
            }
        }
    }
}
