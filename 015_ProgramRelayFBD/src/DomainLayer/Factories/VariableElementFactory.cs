/*
 * Creates diagram elements for variables. CreateElementByVariableInfo picks one of four element
 * kinds from the variable's class and the output flag. CreateVariableElement additionally binds
 * the descriptor, places the element and sets the line type of its first connection port. Network
 * variables, remote or local, become net reading or writing elements, and other variables become
 * load or STORE elements. Each element gets a director built on the shared ElementBuilder.Instance
 * and is initialised with the same interactivity style before being returned.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    public class VariableElementFactory : IVariableElementFactory
    {
        /// <summary>
        /// Единственный экземпляр класса <see cref="VariableElementFactory"/>
        /// </summary>
        public static IVariableElementFactory Instance { get; } = new VariableElementFactory();

        private VariableElementFactory()
        {
        }

        /// <summary>
        /// Создает элемент с переменной на основании соответствующей информации <see cref="info"/> о переменной
        /// </summary>
        /// <param name="info"> Информация о переменной </param>
        /// <param name="asOutput"> Признак создания элемента с переменной на выходе </param>
        /// <returns></returns>
        public Element CreateElementByVariableInfo(BaseVariableInfo info, bool asOutput)
        {
            // The empty variable placeholder is matched by reference and rejected, because no
            // element can be built for it.
            if (info == EmptyVariableInfo.Instance)
                throw new ArgumentException(Resources.CanNotCreateVariableElement);

            // сетевая переменная на выходе
            if ((info is RemoteNetworkVariableInfo || info is NetworkVariableInfo) && asOutput)
                return CreateWritingNetworkElement(info.NameVariable);

            // сетевая переменная на входе
            if (info is RemoteNetworkVariableInfo || info is NetworkVariableInfo)
                return CreateReadingNetworkElement(info.NameVariable);

            if (info == null)
                throw new ArgumentException(info.GetType().ToString());

            // обычная переменная на выходе
            if (asOutput)
                return CreateWritingElement(info.NameVariable);

            // обычная переменная на входе
            return CreateReadingElement(info.NameVariable);
        }

        /// <inheritdoc/>
        public Element CreateWritingNetworkElement(string variableName)
        {
            var element = ElementNetWriting.CreateNetWriting(
                variableName, new NetVariableStoreDirector(ElementBuilder.Instance));
            element.Initialize(new NInteractivityStyle(string.Empty, (CursorType)7));

            return element;
        }

        /// <inheritdoc/>
        public Element CreateReadingNetworkElement(string variableName)
        {
            var element = ElementNetReading.CreateNetReading(
                variableName, new NetVariableLoadDirector(ElementBuilder.Instance));
            element.Initialize(new NInteractivityStyle(string.Empty, (CursorType)7));

            return element;
        }

        /// <inheritdoc/>
        public Element CreateWritingElement(string variableName)
        {
            var element = new ElementVarSTORE(variableName, new VariableStoreDirector(ElementBuilder.Instance));
            element.Initialize(new NInteractivityStyle(string.Empty, (CursorType)7));
            return element;
        }

        /// <inheritdoc/>
        public Element CreateReadingElement(string variableName)
        {
            // The element is always created with FB.VarBool, whatever the variable's own type;
            // CreateVariableElement later sets the connection line type from the descriptor.
            var element = new ElementVariable(variableName, FB.VarBool, new VariableLoadDirector(ElementBuilder.Instance));
            element.Initialize(new NInteractivityStyle(string.Empty, (CursorType)7));
            return element;
        }

        /// <inheritdoc/>
        public Element CreateVariableElement(BaseVariableInfo variable, bool isIn, NPointF location)
        {
            // The isIn flag is forwarded as asOutput, so isIn true yields a writing element (net
            // writing or STORE) and false yields a reading one.
            var result = CreateElementByVariableInfo(variable, isIn);
            // Only elements whose Property implements IElementVariableProperty keep the full
            // descriptor; others carry only the variable name given at creation.
            if (result.Property is IElementVariableProperty variableProperty)
            {
                variableProperty.VariableDescriptor = variable;
            }

            result.Location = location;
            // First throws InvalidOperationException if the element has no PortConnection among
            // its port nodes, and the line type is set on that first connection only.
            var connection = result.Ports.Nodes.OfType<PortConnection>().First();
            connection.TypeLine = variable.AcceptablePortType;

            return result;
        }
    }
}
