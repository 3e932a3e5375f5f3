/*
 * Represents one numbered input variable of a device module as a block on the diagram. It is built
 * either from an input description and its module, with module name and company read from the
 * module type's export metadata, or from a snapshot through FromSnapshot; CreateSnapshot writes
 * the same fields back. Both constructors and OnDeserialized end in SetupModel, which forwards
 * parameter-model changes and, when a VariableTypeExtension is present, lets one parameter drive
 * the output port type. BuildToProgram pushes the resolved variable onto the program stack, adds
 * demultiplexer code when the bit-mask specification holds, and then adds input-pulling code.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Elements;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    [Serializable]
    internal sealed class InputDynamicElement : BaseInputDynamicElement, IConfigurationParameters
    {
        private readonly int _inputVariableIndex;
        private readonly IDynamicElementProperties _elementProperties;
        private readonly string _moduleName;
        private readonly string _company;

        /// <summary>
        /// Optional field, so streams written without it deserialize with null here; null means no
        /// parameter controls the port type, and SetupModel skips that subscription.
        /// </summary>
        [OptionalField(VersionAdded = 1)] private readonly VariableTypeExtension _variableTypeExtension;

        /// <summary>
        /// Not serialized; the snapshot constructor and OnDeserialized rebuild it from the index,
        /// the title and the output port's type.
        /// </summary>
        [NonSerialized] private InputVariableInfo _variableInfo;

        public override IDynamicElementProperties Properties => _elementProperties;

        public override int Index => _inputVariableIndex;

        public InputDynamicElement()
        {
        }

        public InputDynamicElement(IInputOutputDescription inputDescription, IInputOutputModule moduleInfo, 
            InputVariableInfo variableInfo,
            ElementBaseDirector director, NPointF pointTopLeft) : base(inputDescription.Title, director, pointTopLeft, false)
        {
            // The module must also implement IInOutModelFactory to build the parameter model;
            // otherwise ArgumentNullException is thrown even though moduleInfo itself is not null.
            var factory = moduleInfo as IInOutModelFactory
                          ?? throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);
            UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(inputDescription);
            _inputVariableIndex = inputDescription.VariableIndex;
            _variableInfo = variableInfo;
            _elementProperties = moduleInfo.CreateElementProperties(this, factory.CreateModel(inputDescription));
            // The descriptor is the resource prefix followed directly by the title.
            descriptor = Resources.String63 + title;

            // Module name and company come from ExportMetadata attributes on the module's runtime
            // type, matched by the names of the ModuleName and Company properties; First throws
            // InvalidOperationException if either entry is absent.
            var exportMetadataAttributes = Attribute.GetCustomAttributes(moduleInfo.GetType(), typeof(ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();
            var moduleNameProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => this.ModuleName);
            ExportMetadataAttribute exportMetadataAttribute =
                exportMetadataAttributes.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
            _moduleName = exportMetadataAttribute.Value.ToString();
            var companyProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => this.Company);
            exportMetadataAttribute =
                exportMetadataAttributes.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
            _company = exportMetadataAttribute.Value.ToString();

            // SingleOrDefault yields null when there is no such extension and throws when there is
            // more than one.
            _variableTypeExtension = inputDescription.Extensions.OfType<VariableTypeExtension>().SingleOrDefault();
            // Runs last because it needs both _elementProperties and _variableTypeExtension
            // assigned.
            SetupModel();
        }

        private InputDynamicElement(InputDynamicElementSnapshot snapshot, IInputOutputModule module, ElementBaseDirector director) : base(snapshot.ElementSnapshot, 
            director)
        {
            if (module == null)
                throw new ArgumentNullException(nameof(module));

            _inputVariableIndex = snapshot.InputVariableIndex;

            // The module must implement IModelDeserializable; a missing interface or a null result
            // both raise NotImplementInterfaceException.
            var modelInfo = (module as IModelDeserializable<IModelInfo>)?.Deserialize(snapshot.ModelSerializedData) ??
                            throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();

            var modelInfoValue = modelInfo;
            _elementProperties = module.CreateElementProperties(this, modelInfoValue);
            _moduleName = snapshot.ModuleName;
            _company = snapshot.Company;
            _variableTypeExtension = snapshot.TypeExtension;
            UsedBitMask = snapshot.UsedBitMask;
            // Single throws unless the saved element has exactly one output port, whose line data
            // type becomes the variable type.
            _variableInfo = new InputVariableInfo(_inputVariableIndex)
            {
                NameVariable = title,
                TypeVariable = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine.DataType
            };

            SetupModel();
        }

        internal static InputDynamicElement FromSnapshot(InputDynamicElementSnapshot snapshot, IInputOutputModule module)
        {
            var portSnapshot = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output);
            // The director takes the saved font size and the output port's data type, so the
            // rebuilt block matches what was stored; InitializeBySnapshot then runs on the
            // constructed instance.
            var buildDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, 
                default, portSnapshot.TypeLine.DataType);
            var instance = new InputDynamicElement(snapshot, module, buildDirector);
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, default);
            return instance;
        }

        internal InputDynamicElementSnapshot CreateSnapshot()
        {
            // The properties must implement IModelSerializable and return data; otherwise
            // InvalidOperationException is thrown before any snapshot is built.
            var modelData = (_elementProperties as IModelSerializable)?.Serialize();
            if (modelData == null)
                throw new InvalidOperationException();
            var modelDataValue = modelData;
            return new InputDynamicElementSnapshot(
                CreateElementSnapshot(),
                _inputVariableIndex,
                _moduleName,
                _company,
                _variableTypeExtension,
                UsedBitMask,
                modelDataValue);
        }

        [Obsolete]
        protected override void OnDeserialized()
        {
            // Restores the non-serialized variable info from the current ports and title, lets the
            // properties reattach to this element, then subscribes to the parameter models again.
            _variableInfo = new InputVariableInfo(_inputVariableIndex)
            {
                NameVariable = title,
                TypeVariable = GetVariableTypeFromPorts(Ports)
            };
            _elementProperties.OnDeserialized(this);
            SetupModel();
        }

        private void SetupModel()
        {
            // Every parameter change is reported as a ParameterValue property change carrying the
            // old value; each call adds another set of handlers.
            foreach (var parameterModel in _elementProperties.GetParameterModels())
            {
                parameterModel.ValueChanged += (s, e) =>
                {
                    OnPropertyTypeValueChanged(s, nameof(IParameterModel.ParameterValue), e.OldValue);
                };
            }
            if (_variableTypeExtension == null)
                return;
            // First throws if no parameter model carries the extension's name; the weak handler
            // lets this element be collected while the model is still alive.
            _elementProperties.GetParameterModels().First(pm => pm.Name == _variableTypeExtension.Name).ValueChanged +=
                new WeakEventHandler<ValueChangedEventArgs>(VariableExtensionModelValueChanged).Handler;
        }

        private void VariableExtensionModelValueChanged(object sender, ValueChangedEventArgs e)
        {
            var parameterModel = (IParameterModel) sender;
            try
            {
                var service = new GetPinTypeService();
                // The parameter's value text is mapped to a port type through the extension, and
                // the output port is retyped from it.
                var portType = service.GetByParameterValue(parameterModel.ParameterValue.ToString(), _variableTypeExtension);
                SetPortType(portType);
            }
            catch (Exception)
            {
                // Any failure marks the change as canceled before the exception propagates to the
                // raiser.
                e.Canceled = true;
                throw;
            }
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Yields nothing, so this block offers no context-menu commands.
            yield break;
        }

        protected override string GetToolTipContent() => _elementProperties.Comment.ToHtml();

        internal override object GetProperties() => _elementProperties;

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var variable = _variableInfo.GetRealVariable(program);
            program.Stack.PushVariable(variable, () => Title);
            // The specification is evaluated against this element in the context of the program
            // being built.
            var specification = new InputElementAsBitMaskSpecification(program);
            if (specification.IsSatisfied(this))
            {
                compiler.GenerateDemultiplexerCode(variable.Id, _variableInfo.GetGlobalVariableIndex(), program, context);
            }
            // Input-pulling code is added whether or not demultiplexer code was generated.
            compiler.AddInputValuePullingCode(variable, _variableInfo.GetGlobalVariableIndex(), program, context);
        }

        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            var parameterFactory = new DeviceParameterFactory();
            // Cast fails with InvalidCastException during enumeration if an item is not a
            // Parameter.
            return _elementProperties.GetDeviceParameters(parameterFactory).Cast<Parameter>();
        }

        /// <summary>
        /// Performs no checks, so any device communication passes.
        /// </summary>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
        }

        public override string ModuleName => _moduleName;

        public override string Company => _company;

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Yields exactly one descriptor, the current variable info.
            yield return _variableInfo;
        }

        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // The port id is ignored; the single variable's type follows whichever port changed.
            _variableInfo.TypeVariable = variableType;
        }
    }
}
