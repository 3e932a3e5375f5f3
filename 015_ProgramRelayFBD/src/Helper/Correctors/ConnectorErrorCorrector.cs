/*
 * Recolours a diagram connector's line to match the data type carried by its plugs, reusing the
 * connector's existing custom style when it has one. The class holds no state, so one shared
 * instance is exposed.
 */
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Helper.Correctors
{
    internal sealed class ConnectorErrorCorrector
    {
        private ConnectorErrorCorrector()
        {
        }

        internal static ConnectorErrorCorrector Instance { get; } = new ConnectorErrorCorrector();

        internal void Correct(Connector element)
        {
            // Connectors without plugs are left as they are.
            if (element.Plugs != null)
            {
                // коннектор может быть уже кастомный
                if (element.Style is not Connector.NMyStyle newStyle)
                {
                    newStyle = new Connector.NMyStyle();
                }

                // The colour comes from the first inward port that is a PortConnection with a type
                // other than None; when none qualifies, FirstOrDefault passes
                // default(VariableType) to the colour lookup.
                var colorLine = new NStrokeStyle(
                    NativeMethods.GetColorFromVariableType(element.Plugs.Nodes
                    .Cast<NPlug>().Select(item => item.InwardPort)
                    .OfType<PortConnection>().Select(item => item.TypeLine.DataType).FirstOrDefault(item => item != VariableType.None)));

                newStyle.StrokeStyle = colorLine;
                newStyle.DefaultStrokeStyle = colorLine;

                element.Style = newStyle;
            }
        }
    }
}
