using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Helpers over the Nevron controls and diagrams of the host.
    /// </summary>
    public static class ExtensionNevronMethods
    {
        private const float MillimetersPerInch = 25.4f;

        private const float PointsPerInch = 72f;

        /// <summary>
        /// Smallest font size, in points, that is ever offered.
        /// </summary>
        private const float MinFontSize = 1f;

        /// <summary>
        /// The largest font size, in points and on a half-point step, at which every text fits in
        /// the bounds, given in millimetres like the diagrams. Texts may hold several lines. A
        /// font taller than the bounds never fits, so the size stays below their height; when not
        /// even the smallest size fits, the smallest size is given.
        /// </summary>
        public static float CalculateCommonFontSize(this IEnumerable<string> texts, string fontName, SizeF bounds)
        {
            if (texts == null)
            {
                throw new ArgumentNullException(nameof(texts));
            }

            var textList = texts.Select(text => text ?? string.Empty).ToList();
            // Sizes are counted in half points, so the search runs over whole numbers.
            var low = (int)(MinFontSize * 2);
            var high = Math.Max(low, (int)Math.Floor(bounds.Height / MillimetersPerInch * PointsPerInch * 2));

            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                if (!FitAll(graphics, textList, fontName, low / 2f, bounds))
                {
                    return low / 2f;
                }

                // low always fits; the search ends on the largest size that fits.
                while (low < high)
                {
                    var middle = (low + high + 1) / 2;
                    if (FitAll(graphics, textList, fontName, middle / 2f, bounds))
                    {
                        low = middle;
                    }
                    else
                    {
                        high = middle - 1;
                    }
                }
            }
            return low / 2f;
        }

        private static bool FitAll(Graphics graphics, IEnumerable<string> texts, string fontName, float fontSize, SizeF bounds)
        {
            using (var font = new Font(fontName, fontSize))
            {
                return texts.All(text =>
                {
                    var size = TextRenderer.MeasureText(graphics, text, font, new Size(int.MaxValue, int.MaxValue),
                        TextFormatFlags.LeftAndRightPadding);
                    var width = size.Width * MillimetersPerInch / graphics.DpiX;
                    var height = size.Height * MillimetersPerInch / graphics.DpiY;
                    return width <= bounds.Width && height <= bounds.Height;
                });
            }
        }

        /// <summary>
        /// The nodes and all the nodes below them, each node before its children and the children
        /// in their order.
        /// </summary>
        public static IEnumerable<NTreeNode> GetAllTreeNodes(this IEnumerable<NTreeNode> nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException(nameof(nodes));
            }
            return Walk(nodes);

            static IEnumerable<NTreeNode> Walk(IEnumerable<NTreeNode> level)
            {
                foreach (var node in level.ToList())
                {
                    yield return node;
                    foreach (var inner in Walk(node.Nodes))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes every node of the sequence.
        /// </summary>
        public static void DisposeTreeNodes(this IEnumerable<NTreeNode> nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException(nameof(nodes));
            }
            foreach (var node in nodes.ToList())
            {
                node.Dispose();
            }
        }

        /// <summary>
        /// The nodes, in their order, as a node list of the diagram.
        /// </summary>
        public static NNodeList ToNNodeList<T>(this IEnumerable<T> nodes) where T : INNode
        {
            if (nodes == null)
            {
                throw new ArgumentNullException(nameof(nodes));
            }
            return new NNodeList(nodes.Cast<INNode>());
        }

        /// <summary>
        /// Puts the tool in place of the view's tool of that name. The new tool is enabled as the
        /// one it replaces was; when the view has no such tool, it is added enabled.
        /// </summary>
        public static void ReplaceTool(this NView view, string toolName, NTool tool)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }
            if (tool == null)
            {
                throw new ArgumentNullException(nameof(tool));
            }

            var replaced = view.Controller.Tools.FirstOrDefault(item => item.Name == toolName);
            view.ReplaceTool(toolName, tool, replaced?.Enabled ?? true);
        }

        /// <summary>
        /// The document tab whose main view shows the document of the id, or null when that
        /// document is not open.
        /// </summary>
        public static NUIDocument FindAmongOpenedDocuments(this IEnumerable<NUIDocument> documents, Guid documentId)
        {
            return documents.FirstOrDefault(item => (item.Client as IViewPanel)?.GetMainView()?.Document?.UniqueId == documentId);
        }
    }
}
