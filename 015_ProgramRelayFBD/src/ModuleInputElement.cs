/*
 * Represents one numbered input variable that belongs to an extension device module, as a diagram
 * block. It is built either from an input description, its module and a device module model, or
 * from a snapshot through FromSnapshot; the snapshot path assigns
 * NotResolvedDeviceModuleModel.Instance and raises an event carrying the saved module id, this
 * element and a handle to the _deviceModuleModel field. SetupModel forwards parameter-model
 * changes and, when a VariableTypeExtension is present, lets one parameter retype the output port.
 * BuildToProgram resolves the variable, decides on demultiplexer code from UsedBitMask or the
 * variable's value type, and adds input-pulling code. The descriptor combines the title with the
 * device module name and is rebuilt on title changes.
 */
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ExtensionModules;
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
    internal class ModuleInputElement : BaseInputDynamicElement, IConfigurationParameters
    {
        private readonly int _inputVariableIndex;
        private readonly IDynamicElementProperties _elementProperties;
        private readonly string _moduleName;
        private readonly string _company;
        /// <summary>
        /// Supplies the name shown in the descriptor, the UniqueId stored in snapshots and the
        /// module passed to variable info built in OnDeserialized.
        /// </summary>
        private readonly IDeviceModuleModelInfo _deviceModuleModel;

        /// <summary>
        /// Not serialized; rebuilt from the saved variable-info snapshot in the snapshot
        /// constructor, and from the ports in OnDeserialized.
        /// </summary>
        [NonSerialized] private ModuleInputVariableInfo _variableInfo;
        /// <summary>
        /// Optional field; null means no parameter controls the port type, and SetupModel skips
        /// that subscription.
        /// </summary>
        [OptionalField(VersionAdded = 1)] private readonly VariableTypeExtension _dependencyOnParameterPinType;

        internal IDeviceModuleModelInfo DeviceModuleModel => _deviceModuleModel;

        public override IDynamicElementProperties Properties => _elementProperties;

        public override int Index => _inputVariableIndex;

        public ModuleInputElement()
        {
        }

        public ModuleInputElement(string title, IInputOutputDescription inputDescription, IInputOutputModule moduleInfo,
            ModuleInputVariableInfo variableInfo,
            ElementBaseDirector director, NPointF pointTopLeft, IDeviceModuleModelInfo deviceModuleModel) : base(
            title, director, pointTopLeft, false)
        {
            // The module must also implement IInOutModelFactory; otherwise ArgumentNullException
            // is thrown although moduleInfo is not null.
            var factory = moduleInfo as IInOutModelFactory
                          ?? throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);
            _deviceModuleModel = deviceModuleModel;
            _inputVariableIndex = inputDescription.VariableIndex;
            UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(inputDescription);
            _variableInfo = variableInfo;
            _elementProperties = moduleInfo.CreateElementProperties(this, factory.CreateModel(inputDescription));
            // The descriptor appends the device module name after the title; deviceModuleModel
            // must not be null here.
            descriptor = $"{Resources.String63}{title} {deviceModuleModel.Name}";

            // Module name and company are read from ExportMetadata attributes on the module type,
            // matched by the names of the ModuleName and Company properties; First throws if
            // either is missing.
            var exportMetadataAttributes = Attribute.GetCustomAttributes(moduleInfo.GetType(), typeof(ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();
            var moduleNameProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => this.ModuleName);
            ExportMetadataAttribute exportMetadataAttribute =
                exportMetadataAttributes.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
            _moduleName = exportMetadataAttribute.Value.ToString();
            var companyProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => this.Company);
            exportMetadataAttribute =
                exportMetadataAttributes.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
            _company = exportMetadataAttribute.Value.ToString();

            // SingleOrDefault gives null when absent and throws when the description holds several
            // such extensions.
            _dependencyOnParameterPinType = inputDescription.Extensions.OfType<VariableTypeExtension>().SingleOrDefault();
            SetupModel();
        }

        /// <summary>
        /// Unlike the other constructor, this one does not call SetupModel; FromSnapshot does that
        /// after InitializeBySnapshot.
        /// </summary>
        private ModuleInputElement(ModuleInputElementSnapshot snapshot, IInputOutputModule moduleInfo, ElementBaseDirector buildDirector, DeviceDescription deviceDescription)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            _inputVariableIndex = snapshot.InputVariableIndex;
            _moduleName = snapshot.ModuleName;
            _company = snapshot.Company;
            _dependencyOnParameterPinType = snapshot.TypeExtension;

            // A module that lacks IModelDeserializable, or that returns null, raises
            // NotImplementInterfaceException.
            var modelInfo = (moduleInfo as IModelDeserializable<IModelInfo>)?.Deserialize(snapshot.ModelSerializedData) ??
                            throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();

            var modelInfoValue = modelInfo;
            _elementProperties = moduleInfo.CreateElementProperties(this, modelInfoValue);
            // The name comes from the device description's input at the saved index, with line
            // breaks turned into spaces, so a title "Input" + NewLine + "3" becomes "Input 3"; the
            // index must lie within InputDescriptions.
            _variableInfo = new ModuleInputVariableInfo(snapshot.VariableInfoSnapshot)
            {
                NameVariable = deviceDescription.InputDescriptions[snapshot.InputVariableIndex].Title.Replace(Environment.NewLine, " ")
            };
            // The event carries the saved module id and a handle to this field, so a handler can
            // reach and set _deviceModuleModel on this element.
            _deviceModuleModel = NotResolvedDeviceModuleModel.Instance;

            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(snapshot.ExtensionModuleUId, this, 
                ExtensionMethods.GetFieldHandle(typeof(ModuleInputElement), nameof(_deviceModuleModel))));
        }

        internal static ModuleInputElement FromSnapshot(ModuleInputElementSnapshot snapshot, IInputOutputModule moduleInfo, 
            DeviceDescription deviceDescription)
        {
            // Single throws unless the saved element has exactly one output port; its data type
            // configures the director.
            var type = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output)
                .TypeLine.DataType;
            // The font size comes from ElementBlock rather than from the snapshot.
            var buildDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize, default, type);
            var instance = new ModuleInputElement(snapshot, moduleInfo, buildDirector, deviceDescription);
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, default);
            // Subscriptions are made here because the snapshot constructor leaves them out.
            instance.SetupModel();
            return instance;
        }

        public ModuleInputElementSnapshot CreateSnapshot()
        {
            // The properties must implement IModelSerializable and return data; otherwise
            // InvalidOperationException is thrown.
            var modelData = (_elementProperties as IModelSerializable)?.Serialize();
            if (modelData == null)
                throw new InvalidOperationException();
            var modelDataValue = modelData;
            // Stores the device module's UniqueId and a snapshot of the variable info alongside
            // the model data.
            return new ModuleInputElementSnapshot(
                CreateElementSnapshot(),
                _inputVariableIndex,
                _moduleName,
                _company,
                _deviceModuleModel.UniqueId,
                _dependencyOnParameterPinType,
                modelDataValue,
                _variableInfo.CreateSnapshot());
        }

        private void SetupModel()
        {
            // Every parameter change is reported as a ParameterValue property change with its old
            // value; each call adds another set of handlers.
            foreach (var parameterModel in _elementProperties.GetParameterModels())
            {
                parameterModel.ValueChanged += (s, e) =>
                {
                    OnPropertyTypeValueChanged(s, nameof(IParameterModel.ParameterValue), e.OldValue);
                };
            }
            if (_dependencyOnParameterPinType == null)
                return;
            // First throws if no parameter model has the extension's name; a weak handler avoids
            // the model holding this element alive.
            _elementProperties.GetParameterModels().First(pm => pm.Name == _dependencyOnParameterPinType.Name).ValueChanged +=
                new WeakEventHandler<ValueChangedEventArgs>(VariableExtensionModelValueChanged).Handler;
        }

        private void VariableExtensionModelValueChanged(object sender, ValueChangedEventArgs e)
        {
            var parameterModel = (IParameterModel)sender;
            try
            {
                var service = new GetPinTypeService();
                // Maps the parameter's value text to a port type, retypes the output port, and
                // then reports the ParameterValue change as well.
                var portType = service.GetByParameterValue(parameterModel.ParameterValue.ToString(), _dependencyOnParameterPinType);
                SetPortType(portType);
                OnPropertyTypeValueChanged(sender, nameof(IParameterModel.ParameterValue), e.OldValue);
            }
            catch (Exception)
            {
                // Any failure marks the change as canceled before rethrowing.
                e.Canceled = true;
                throw;
            }
        }

        protected override void OnDeserialized()
        {
            var type = GetVariableTypeFromPorts(Ports);
            // The title's line breaks become spaces in the variable name, and the type is read
            // from the current ports.
            _variableInfo = CreateVariableInfo(_inputVariableIndex, title.Replace(Environment.NewLine, " "), type);
            _elementProperties.OnDeserialized(this);
            SetupModel();
        }

        private ModuleInputVariableInfo CreateVariableInfo(int inputVariableIndex, string nameVariable,
            VariableType variableType)
        {
            // A NotDefined port type is stored as Bool; any other type is kept unchanged.
            return new ModuleInputVariableInfo(
                variableType == VariableType.NotDefined ? VariableType.Bool : variableType, _deviceModuleModel,
                inputVariableIndex) {NameVariable = nameVariable};
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Yields nothing, so the block offers no context-menu commands.
            yield break;
        }

        protected override string GetToolTipContent() => _elementProperties.Comment.ToHtml();

        internal override object GetProperties() => _elementProperties;

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var variable = _variableInfo.GetRealVariable(program);
            program.Stack.PushVariable(variable, () => Title);
            // An explicit UsedBitMask of true or false decides directly; only when it is null does
            // the variable template's value type decide.
            if (UsedBitMask ?? DefineBitMaskByVariableType(variable.Template.ValueType))
            {
                compiler.GenerateDemultiplexerCode(variable.Id, _variableInfo.GetGlobalVariableIndex(), program, context);
            }
            // Input-pulling code is added in every case, after any demultiplexer code.
            compiler.AddInputValuePullingCode(variable, _variableInfo.GetGlobalVariableIndex(), program, context);
        }

        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            // No configuration parameters are exposed for this element.
            yield break;
        }

        public IEnumerable<Parameter> GetConfigurationParameters(IDeviceParameterFactory parameterFactory)
        {
            // This overload also yields nothing, whatever factory is passed.
            yield break;
        }

        /// <summary>
        /// Performs no checks, so any device communication passes.
        /// </summary>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
        }

        public override string ModuleName => _moduleName;

        public override string Company => _company;

        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            // Runs after the base handling so the descriptor carries the new title together with
            // the device module name.
            descriptor = $"{Resources.String63}{title} {_deviceModuleModel.Name}";
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Yields exactly one descriptor, the current variable info.
            yield return _variableInfo;
        }

        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // The port id is ignored; the single variable's type follows the changed port.
            _variableInfo.TypeVariable = variableType;
        }
    }
}
