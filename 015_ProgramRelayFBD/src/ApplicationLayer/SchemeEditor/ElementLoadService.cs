/*
 * Links variable descriptors to the scheme elements that read them, through one shared instance.
 * It checks a new variable's port type against an element, detaches an element from a descriptor
 * and from that descriptor's writer, and links a descriptor to a reading element. Linking returns
 * the data type the element's ports should carry.
 */
#nullable enable

using System;
using System.Linq;
using Nevron.Diagram;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class ElementLoadService
    {
        #region Constructors

        private ElementLoadService()
        {
        }

        public static ElementLoadService Instance { get; } = new ElementLoadService();

        internal void CanChangeVariableDescriptor(Element element, BaseVariableInfo newVariable)
        {
            // Throws with a resource message when the element's ports cannot take the variable's
            // port type.
            if (!element.ArePortsCompatible(newVariable.AcceptablePortType))
                throw new InvalidOperationException(Resources.String198);
        }

        internal void RemoveElementFromVariableDescriptor(Element element, BaseVariableInfo variableInfo)
        {
            variableInfo.RemoveReadingElement(element);
            Element? writingElement = variableInfo.WritingElement;
            if (writingElement != null)
            {
                // Also breaks the link from the descriptor's writing element to this element, then
                // deselects the writer.
                Element.Unlink(writingElement, element);
                writingElement.Deselect(false);
            }
        }

        internal PortDataType LinkVariableDescriptorWithElement(
            BaseVariableInfo variableInfo, Element readingElement, string propertyName)
        {
            var selfPorts = readingElement.Ports;
            if (variableInfo.NameVariable == null) throw new InvalidOperationException();
            readingElement.Title = variableInfo.NameVariable;
            variableInfo.AddReadingElement(readingElement, propertyName);

            if (variableInfo.IsEmpty)
                readingElement.MakePortsAsFloating();
            else
                readingElement.MakePortsAsNonFloating();

            // With no connectors, the result is the descriptor's own port type. With connectors,
            // it is the line type of the first connected port that belongs to another element.
            var connectors = readingElement.GetConnectors(true).ToList();
            PortDataType dataType = variableInfo.AcceptablePortType;

            if (connectors.Count > 0)
            {
                dataType = connectors.SelectMany(item => item.Plugs.Nodes.Cast<NPlug>())
                    .Select(item => item.InwardPort)
                    .OfType<PortConnection>()
                    .Where(item => selfPorts.IndexOfChild(item) < 0)
                    .ElementAt(0).TypeLine; //мы не соединим 2 порта одного типа элемента, поэтому элементов будет ровно 1

                // A connected port whose data type is None throws.
                if (dataType.DataType == DataType.None) throw new InvalidOperationException();
            }

            return dataType;
        }

        #endregion Constructors
    }
}
