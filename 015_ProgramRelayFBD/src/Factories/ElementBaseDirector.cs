/*
 * Supplies the shared groundwork for element directors, each of which builds the Nevron diagram
 * primitives for one element and fills a list of ports as it goes. Build clears that list and
 * hands off to the subclass's ConcreteBuild, and BuildFromSnapshot replays stored primitives and
 * ports. Both return lazy sequences, so GetPorts reflects a build only after the caller has
 * enumerated it fully.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    public abstract class ElementBaseDirector : ICloneable
    {
        /// <summary>
        /// Measures each string in pixels on a screen device context and keeps the largest. Because
        /// 0 is concatenated in, an empty sequence gives 0. The result is converted to millimetres
        /// using the screen DPI.
        /// </summary>
        protected internal static float GetMaxWidth(IEnumerable<string> strings)
        {
            Size proposedSize = new(Int32.MaxValue, Int32.MaxValue);

            int pointWidth = 0;
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);

            Font font = new Font(ElementBlock.FontName, ElementBlock.FontSize);

            try
            {
                NMeasurementUnitConverter unitConverter =
                new(g.DpiX, g.DpiY);

                pointWidth = strings.Select(s => TextRenderer.MeasureText(g, s, font, proposedSize, TextFormatFlags.LeftAndRightPadding | TextFormatFlags.SingleLine)).Select(size => size.Width).Concat(new int[] { pointWidth }).Max();

                return unitConverter.ConvertX(NGraphicsUnit.Pixel, NMetricUnit.Millimeter, pointWidth);
            }
            finally
            {
                font.Dispose();
                g.Dispose();
            }
        }

        protected readonly List<NPort> _ports = new();

        protected abstract IEnumerable<NPrimitiveModel> ConcreteBuild(Element element);

        internal IEnumerable<NPrimitiveModel> Build(Element element)
        {
            _ports.Clear();
            return ConcreteBuild(element);
        }

        internal IEnumerable<NPrimitiveModel> BuildFromSnapshot(ProgramRelayFBD.DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
        {
            _ports.Clear();
            foreach (var primitive in snapshot.Primitives)
                yield return primitive;
            // This runs only once the caller has enumerated every stored primitive.
            _ports.AddRange(snapshot.Ports);
        }

        internal IEnumerable<NPort> GetPorts()
        {
            return _ports;
        }

        protected static void InitializePort(NDiagramElement port, Func<NDiagramElement>? getSourcePort)
        {
            if (getSourcePort is null)
                return;

            NDiagramElement? sourcePort = getSourcePort();
            if (sourcePort is null)
                return;
            // Copies the source port's id, so the new port takes that existing identity; a missing
            // delegate or a null result leaves the id unchanged.
            port.UniqueId = sourcePort.UniqueId;
        }

        public object Clone()
        {
            return this;
        }
    }
}
