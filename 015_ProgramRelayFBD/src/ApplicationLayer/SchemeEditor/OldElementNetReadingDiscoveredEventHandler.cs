/*
 * Converts network reading and writing elements stored in version 0 into a network variable
 * registered in the document, and throws NotSupportedException for any other version. Conversion
 * runs only while the element still carries EmptyVariableInfo.Instance. It creates a variable
 * model for the single RS-485 master device, using the data type of the element's first port. The
 * register is the storage's first Modbus register plus the element's outside address index, the
 * name comes from the element's only text primitive, and the comment and register address come
 * from the main form's Modbus table. The variable is linked as a reader or writer, added through
 * DocumentVariablesController, and its id is stored on the element's property.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Jalmenex.ExternalInterfaces.Domain;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using System.Linq;
using StorageType = Jalmenex.ProgrammableRelay.StorageType;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class OldElementNetReadingDiscoveredEventHandler : DomainTemplates.IDomainEventHandler<OldElementNetReadingDiscoveredEvent>
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public OldElementNetReadingDiscoveredEventHandler(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            // The repository is required, and a null value fails at construction rather than later
            // inside the conversion.
            _projectSettingsModelRepo = projectSettingsModelRepo ??
                throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }

        public void Handle(OldElementNetReadingDiscoveredEvent @event)
        {
            switch (@event.ElementVersion)
            {
                case 0:
                    RestoreFromVersionAs0(@event.Element);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private void RestoreFromVersionAs0(Element element)
        {
            var property = (ElementNetReading.PropertyElementNet)element.Property;

            // Elements that already have a variable descriptor are left unchanged.
            if (property.VariableDescriptor != EmptyVariableInfo.Instance)
            {
                return;
            }

            FormPresenter presenter = Program.MainForm.Presenter;

            DrawingDocument document = (DrawingDocument)element.Drawing;

            // Single throws unless exactly one configured RS-485 device is in Master mode.
            IRs485DeviceInfo networkDevice = presenter.GetDeviceOptions<IRs485DeviceInfo>()
                .Single(item => item.Mode == Rs485Mode.Master);

            AddressOutside addressFromOutside = property.AddressFromOutside;

            // Reading elements use the Current storage table and all other elements use
            // Changeable. GetStartingRegister chooses by runtime type (ElementNetWriting) rather
            // than by TypeFB.
            StorageType storageType = element.TypeFB == FB.Reading
                ? StorageType.Current
                : StorageType.Changeable;

            var oldModbusValue = Program.MainForm.TableAddressModbus[storageType]
                                  [addressFromOutside.Index];

            // The element's first port must be a PortConnection with a TypeLine, otherwise an
            // InvalidOperationException is thrown.
            var typeLine = (element as Nevron.Diagram.NShape).Ports?.GetChildAt(0)
                as ProgramRelayFBD.DomainLayer.Ports.PortConnection ?? throw new InvalidOperationException();

            var portType = typeLine.TypeLine ?? throw new InvalidOperationException();

            var dataType = portType.DataType;

            var networkVariable = networkDevice.CreateVariableModel(dataType);

            var startingRegister = GetStartingRegister(element);

            // Worked example: a starting register of 100 and an outside address index of 3 give
            // register 103.
            networkVariable.Register = (uint)(startingRegister + addressFromOutside.Index);

            var textPrimitives = element.Primitives
                .Children(new NInstanceOfTypeFilter(typeof(NTextPrimitive)));

            // Exactly one text primitive is required, because its text becomes the variable name.
            if (textPrimitives.Count != 1)
            {
                throw new InvalidOperationException(Resources.String586);
            }


            var textPrimitive = (NTextPrimitive)textPrimitives[0];
            var variableName = textPrimitive.Text;

            // An empty title is replaced by the default name plus the one-based index, so index 0
            // gets suffix "1". That name is also written back onto the element.
            if (string.IsNullOrEmpty(variableName))
            {
                variableName = Jalmenex.ExternalInterfaces.Properties.Resources.VariableDefaultName
                    + (addressFromOutside.Index + 1).ToString();
                textPrimitive.Text = variableName;
            }

            element.ApplyEvent(new ElementTitleChangedEvent(element.UniqueId, variableName));

            // AddressRegister from the old Modbus table is parsed as hexadecimal, so "1A" becomes
            // 26, and non-hex text throws FormatException.
            var networkVariableInfo = new NetworkVariableInfo(networkVariable, document.UniqueId)
            {
                NameVariable = variableName,
                Comment = oldModbusValue.Description,
                AddressRegister = Convert.ToUInt32(oldModbusValue.AddressRegister, 16)
            };

            // Reading elements are added as a reading element and other elements are set as the
            // writing element, both under the VariableDescriptor property name.
            if (element.TypeFB == FB.Reading)
            {
                networkVariableInfo.AddReadingElement(element, nameof(ElementNetReading.PropertyElementNet.VariableDescriptor));
            }
            else
            {
                networkVariableInfo.SetWritingElement(element, nameof(ElementNetReading.PropertyElementNet.VariableDescriptor));
            }

            var variablesController = new DocumentVariablesController(
                 document.ManagerInfoVariables,
                 _projectSettingsModelRepo);

            variablesController.AddVariableModelFromDescriptor(networkVariableInfo);

            // The element property then refers to the new variable through its UniqueId.
            property.SetVariableId(networkVariableInfo.UniqueId);
        }

        /// <summary>
        /// Reads the first Modbus value of the storage that matches the element's runtime type and
        /// parses its AddressRegister as a decimal integer, so "200" gives 200.
        /// </summary>
        private static int GetStartingRegister(Element element)
        {
            var document = (DrawingDocument)element.Drawing;

            StorageType storageType = element.GetType() == typeof(ElementNetWriting)
                ? StorageType.Changeable
                : StorageType.Current;

            string start = document.DeviceDescription.Architecture.StorageDescriptions.
                Find(item => item.StorageType == storageType).modbusValues[0].
                AddressRegister;

            return int.Parse(start);
        }
    }
}
