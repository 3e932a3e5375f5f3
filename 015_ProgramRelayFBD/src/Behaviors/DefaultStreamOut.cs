/*
 * Supplies two ways of reporting errors and the rebinding logic for diagram elements that read or
 * write a named variable. DefaultStreamOut shows a modal OK box, while PipeStreamOut passes only
 * the text to a supplied callback and reports IsPrompt as false. Each behavior class wraps one
 * element. OnVariableDescriptorChanging checks the element's ports against the new variable's type
 * and detaches the element from the old variable. OnVariableDescriptorChanged attaches it to the
 * new variable, redraws its connections and returns the type the element should now carry.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Nevron.Diagram;
using Nevron.UI.WinForm;

using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class DefaultStreamOut : IMessageStreamOut
    {
        public bool IsPrompt => true;

        public void ShowErrorMessage(System.Windows.Forms.IWin32Window owner, string content, string title, System.Drawing.Image image) => MessageBoxEx.Show(owner, content, title, System.Windows.Forms.MessageBoxButtons.OK, image);
    }

    internal sealed class PipeStreamOut : IMessageStreamOut
    {
        private readonly System.Action<string> _showMessage;

        public PipeStreamOut(System.Action<string> showMessage) => _showMessage = showMessage;

        public bool IsPrompt => false;

        /// <summary>
        /// Only the content reaches the callback. Owner, title and image are ignored, and nothing
        /// waits for a user answer.
        /// </summary>
        public void ShowErrorMessage(System.Windows.Forms.IWin32Window owner, string content, string title, System.Drawing.Image image) => _showMessage(content);
    }

    internal sealed class ReadVariableDescriptorChangedBehavior
    {
        private readonly Element _readVariable;

        internal ReadVariableDescriptorChangedBehavior(Element readVariable) => _readVariable = readVariable;

        internal bool OnVariableDescriptorChanging(BaseVariableInfo newVariable, BaseVariableInfo oldVariable)
        {
            // Returning false here leaves the old binding untouched, because the check runs before
            // any detaching.
            if (!_readVariable.CheckPorts(newVariable.TypeVariable))
                return false;

            // Detach from the old variable and drop the visual link from its writer, if there is
            // one, so no connector to the previous source remains.
            oldVariable.RemoveReadingElement(_readVariable);

            var writeVariable = oldVariable.WritingElement;
            if (writeVariable != null)
            {
                Element.Disconnect(writeVariable, _readVariable);
                writeVariable.Deselect(false);
            }
            return true;
        }

        internal VariableType OnVariableDescriptorChanged(BaseVariableInfo variableInfo, string propertyName)
        {
            var ports = _readVariable.Ports;
            _readVariable.Title = variableInfo.NameVariable;
            variableInfo.AddReadingElement(_readVariable, propertyName);
            var connectors = _readVariable.GetConnectors(true).ToList();
            var variableType = variableInfo.TypeVariable;
            if (connectors.Count > 0)
            {
                // Collect the ports at the far end of each connector: plug inward ports that are
                // PortConnection and are not among this element's own ports.
                var inwardPorts = connectors.SelectMany(item => item.Plugs.Nodes.Cast<Nevron.Diagram.NPlug>()).Select(plug => new { plug, port = plug.InwardPort as PortConnection }).Where(a => a.port != null && ports.IndexOfChild(a.port) < 0).Select(a => a.port).ToList();
                // On the shapes that own those far ports, gather every port whose type is still
                // unknown.
                var ports2 = inwardPorts.SelectMany(item => item.Shape.Ports.Nodes.OfType<PortConnection>()).Where(port => port.IsUnknowPort).ToList();
                // If such ports exist and those not attached to this element are unconnected, the
                // neighbours follow the variable: their unknown ports take its type and the
                // connectors are restyled. Otherwise the already typed neighbour wins, and the
                // first far port's type is returned instead of the variable's.
                if (ports2.Count > 0 && ports2.Where(item => !inwardPorts.Contains(item)).IsNotConnected())
                {
                    foreach (var item in ports2.Union(inwardPorts.Where(item => item.IsUnknowPort)))
                        item.TypeLine = variableType;
                    connectors.Select(item => item.Style).OfType<Connector.NMyStyle>().SetStrokeStyleFromVariableType(variableType);
                }
                else
                    variableType = inwardPorts[0].TypeLine;
            }
            var writeVariable = variableInfo.WritingElement;
            // Link the variable's writer, if any, to this reader, and highlight the writer only
            // when a new connection was actually made.
            if (writeVariable is not (null) && Element.ConnectElements(writeVariable, _readVariable))
                writeVariable.Select(false);
            return variableType;
        }
    }

    internal sealed class WriteVariableDescriptorChangedBehavior
    {
        private readonly Element _writeVariable;

        public WriteVariableDescriptorChangedBehavior(Element writeVariable) => _writeVariable = writeVariable;

        internal bool OnVariableDescriptorChanging(BaseVariableInfo newVariable, BaseVariableInfo oldVariable)
        {
            if (!_writeVariable.CheckPorts(newVariable.TypeVariable))
                return false;

            // A variable keeps a single writer. If the new one already has a writer, the user must
            // confirm taking it over, and answering No cancels the change.
            if (newVariable.WritingElement is not (null) && MessageBoxEx.Show(Program.MainForm, Properties.Resources.String587, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.YesNo, NSystemImages.Exclamation) == System.Windows.Forms.DialogResult.No)
                return false;

            oldVariable.RemoveWritingVariable(_writeVariable);
            // Every reader of the old variable loses its link to this writer.
            foreach (var readVariable in oldVariable.GetReadVariables())
            {
                readVariable.Deselect(false);
                Element.Disconnect(_writeVariable, readVariable);
            }
            return true;
        }

        internal VariableType OnVariableDescriptorChanged(BaseVariableInfo variableInfo, string propertyName)
        {
            var ports = _writeVariable.Ports;
            var writeVariable = variableInfo.WritingElement;
            _writeVariable.Title = variableInfo.NameVariable;
            var connector = _writeVariable.GetConnectors().FirstOrDefault();
            VariableType variableType;
            if (connector == null)
                variableType = variableInfo.TypeVariable;
            else
            {
                // When a connector exists, the type comes from the first plug whose inward port
                // belongs to another element, not from the variable.
                var inwardPort = connector.Plugs.Nodes.Cast<Nevron.Diagram.NPlug>().First(item => ports.IndexOfChild(item.InwardPort) < 0).InwardPort;
                variableType = ((PortConnection)inwardPort).TypeLine;
            }
            // This is true only when a different element already writes the new variable.
            // Rebinding the same element skips the takeover steps.
            var itWasConnected = writeVariable != null && !ReferenceEquals(writeVariable, _writeVariable);
            // Move every reader from the previous writer to this one.
            foreach (var readVariable in variableInfo.GetReadVariables())
            {
                if (itWasConnected)
                    Element.Disconnect(writeVariable, readVariable);
                if (Element.ConnectElements(readVariable, _writeVariable))
                    readVariable.Select(false);
            }
            if (itWasConnected)
            {
                // The previous writer's property named propertyName is found by reflection and
                // reset to EmptyVariableInfo.Instance, so it stops claiming the variable. If its
                // property object has no such property, nothing is reset.
                var propertyElement = writeVariable.Property;
                var pi = propertyElement.GetType().GetProperty(propertyName);
                if (pi != null)
                    pi.SetValue(propertyElement, EmptyVariableInfo.Instance, null);
            }
            // Registered last, after the previous writer has been cleared.
            variableInfo.SetWritingElement(_writeVariable, propertyName);
            return variableType;
        }
    }
}
