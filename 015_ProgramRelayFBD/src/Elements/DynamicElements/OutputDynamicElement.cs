/*
 * Binds a diagram output block to one device output index and turns it into program code and saved
 * data. It is built either from a library description through the public constructor, or from a
 * saved snapshot through FromSnapshot, which picks a director from the input port and then calls
 * the private constructor. CreateSnapshot writes back the index, module name, company, bit mask,
 * execution order and serialized model that the snapshot constructor later reads. When the program
 * is compiled, BuildToProgram takes the value on top of the program stack and writes it to the
 * output. SetState then shows that value as on or off.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq;
using DomainTemplates;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Класс реализующий модульный выход.
    /// </summary>
    [Serializable]
    internal sealed class OutputDynamicElement : BaseOutputDynamicElement, IConfigurationParameters
    {
        /// <summary>
        /// Индекс выхода.
        /// </summary>
        private readonly int _indexOutput;

        /// <summary>
        /// Свойства элемента.
        /// </summary>
        private readonly IDynamicElementProperties _elementProperties;

        /// <summary>
        /// Имя модуля.
        /// </summary>
        private readonly string _moduleName;

        /// <summary>
        /// Имя компании.
        /// </summary>
        private readonly string _company;

        /// <summary>
        /// Информация о переменной.
        /// </summary>
        [NonSerialized]
        private BaseVariableInfo _variableInfo;

        /// <summary>
        /// Свойства элемента.
        /// </summary>
        public override IDynamicElementProperties Properties => _elementProperties;

        /// <summary>
        /// Индекс выхода.
        /// </summary>
        public override int Index => _indexOutput;

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public OutputDynamicElement()
        {
        }

        /// <summary>
        /// Конструктор используемый при создании из библиотеки.
        /// </summary>
        /// <param name="outputDescription">Информация о выходе.</param>
        /// <param name="moduleInfo">Информация о модуле расширения.</param>
        /// <param name="variableInfo">Информация о компиляции переменных выхода.</param>
        /// <param name="director">Технологии создания объекта.</param>
        /// <param name="pointTopLeft">Точка создания левого верхнего угла.</param>
        public OutputDynamicElement(IInputOutputDescription outputDescription, IInputOutputModule moduleInfo, OutputVariableInfo variableInfo, ElementBaseDirector director, NPointF pointTopLeft)
            : base(outputDescription.Title, director, pointTopLeft, false, FB.Const)
        {
            // The element's properties are built from a model that the module creates from the
            // description, so a module that does not also implement IInOutModelFactory is rejected
            // here with an ArgumentNullException that carries a resource message.
            if (!(moduleInfo is IInOutModelFactory modelFactory))
            {
                throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);
            }

            // The variable index from the description is the device output this element drives; it
            // also sets the execution order set below.
            this._indexOutput = outputDescription.VariableIndex;
            this.UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(outputDescription);
            this._variableInfo = variableInfo;
            this._elementProperties = moduleInfo.CreateElementProperties(this, modelFactory.CreateModel(outputDescription));
            // The ?? operator binds more loosely than +, so this reads Description ?? (String64 +
            // title): the resource prefix and title are used only when the description is null.
            this.descriptor = outputDescription.Description ?? Resources.String64 + title;
            // Execution order is one more than the output index, so output 0 runs with order 1 and
            // output 3 with order 4.
            orderExecution = _indexOutput + 1;

            // The module name and company come from ExportMetadataAttribute entries on the
            // module's runtime type whose Name equals the ModuleName or Company property name,
            // compared with invariant culture; First throws InvalidOperationException if either
            // entry is absent.
            List<ExportMetadataAttribute> exportMetadatas = Attribute.GetCustomAttributes(moduleInfo.GetType(), typeof(ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();
            var moduleNameProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => ModuleName);
            var companyProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => Company);

            ExportMetadataAttribute exportMetadataAttribute = exportMetadatas.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
            this._moduleName = exportMetadataAttribute.Value.ToString();
            exportMetadataAttribute = exportMetadatas.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
            this._company = exportMetadataAttribute.Value.ToString();
        }

        /// <summary>
        /// Конструктор используемый при загрузке из файла.
        /// </summary>
        /// <param name="snapshot">Снимок схемы <see cref="OutputDynamicElementSnapshot"/>.</param>
        /// <param name="module">Экземпляр <see cref="IInputOutputModule"/>.</param>
        /// <param name="director">Экземпляр <see cref="ElementBaseDirector"/>.</param>
        private OutputDynamicElement(OutputDynamicElementSnapshot snapshot, IInputOutputModule module, ElementBaseDirector director) : base(snapshot.ElementSnapshot, director)
        {
            // A null module is rejected before any field is set, since both the model and the
            // properties depend on it.
            if (module == null)
            {
                throw new ArgumentNullException(nameof(module));
            }

            this._indexOutput = snapshot.OutputVariableIndex;
            var modelDeserializable = module as IModelDeserializable<IModelInfo>;
            // The module must be able to restore a model from the snapshot's serialized data;
            // otherwise NotImplementInterfaceException is thrown.
            if (!(module is IModelDeserializable<IModelInfo>))
            {
                throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
            }
            IModelInfo modelInfo = modelDeserializable?.Deserialize(snapshot.ModelSerializedData);
            // The properties are rebuilt from the restored model and bound to this element, as in
            // the library constructor.
            this._elementProperties = module.CreateElementProperties(this, modelInfo);
            this._moduleName = snapshot.ModuleName;
            this._company = snapshot.Company;
            // The bit mask and execution order are taken from the snapshot as saved, not derived
            // again from the index.
            this.UsedBitMask = snapshot.UsedBitMask;
            this.orderExecution = snapshot.OrderExecution;
            // The variable info is NonSerialized and is not stored in the snapshot, so it is
            // rebuilt here. Its name is the title and its type is the data type of the single
            // input port; Single throws unless there is exactly one input port.
            this._variableInfo = new OutputVariableInfo(_indexOutput)
            {
                NameVariable = title,
                TypeVariable = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine.DataType
            };
        }

        /// <summary>
        /// Создает элемент из снимка.
        /// </summary>
        /// <param name="snapshot">Снимок <see cref="OutputDynamicElementSnapshot"/>.</param>
        /// <param name="module">Экземпляр <see cref="IInputOutputModule"/>.</param>
        /// <returns>Экземпляр <see cref="OutputDynamicElement"/>.</returns>
        internal static OutputDynamicElement FromSnapshot(OutputDynamicElementSnapshot snapshot, IInputOutputModule module)
        {
            // The input port's line type sets the data type of the director, together with the
            // font size saved in the snapshot; there must be exactly one input port.
            PortDataType portDataType = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine;
            InputOutputDirector buildDirector = new InputOutputDirector(
                ElementBuilder.Instance,
                ElementBlock.FontName,
                snapshot.ElementSnapshot.FontSize,
                portDataType.DataType,
                null,
                10f);

            OutputDynamicElement element = new OutputDynamicElement(snapshot, module, buildDirector);
            // Snapshot state is applied only after the constructor has set up the properties and
            // the variable info.
            element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return element;
        }

        /// <summary>
        /// Создает <see cref="OutputDynamicElementSnapshot"/>.
        /// </summary>
        /// <returns>Созданный <see cref="OutputDynamicElementSnapshot"/>.</returns>
        public OutputDynamicElementSnapshot CreateSnapshot()
        {
            // The argument order must match the snapshot constructor: here the bit mask comes
            // before the execution order. If the properties do not implement IModelSerializable,
            // NotImplementInterfaceException is thrown.
            return new OutputDynamicElementSnapshot(
                CreateElementSnapshot(), 
                _indexOutput, 
                _moduleName, 
                _company, 
                UsedBitMask, 
                orderExecution, 
                (this.Properties as IModelSerializable ?? throw new NotImplementInterfaceException<IModelSerializable>()).Serialize());
        }

        [Obsolete]
        protected override void OnDeserialized()
        {
            // After binary deserialization the NonSerialized variable info is missing. It is
            // rebuilt from the title and from the variable type read from the ports, and then the
            // properties are bound to this element again.
            _variableInfo = new OutputVariableInfo(_indexOutput)
            {
                NameVariable = title,
                TypeVariable = Element.GetVariableTypeFromPorts(Ports)
            };
            _elementProperties.OnDeserialized(this);
        }

        #region Overrides of BaseInputDynamicElement

        /// <summary>
        /// Возвращает коллекцию команд контекстного меню для элемента для конкретного представления <see cref="NDrawingView"/>.
        /// </summary>
        /// <returns>Интерфейс коллекции элементов <see cref="NCommand"/>.</returns>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // An empty sequence: this element offers no context menu commands.
            yield break;
        }

        /// <summary>
        /// Возвращает подсказки.
        /// </summary>
        /// <returns>Строка подсказки.</returns>
        protected override string GetToolTipContent()
        {
            // The tooltip is the properties' comment converted to HTML.
            return Properties.Comment.ToHtml();
        }

        /// <summary>
        /// Возвращает свойства элемента.
        /// </summary>
        /// <returns>Объект с свойствами.</returns>
        internal override object GetProperties()
        {
            return _elementProperties;
        }

        /// <summary>
        /// Трансформация системы команд в программу.
        /// </summary>
        /// <param name="program">Экземпляр программы.</param>
        /// <param name="compiler">Собственно компилятор.</param>
        /// <param name="context">Контекст синхронизации.</param>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The value computed by the block wired to the input is on top of the stack, so it
            // must be popped before anything else is emitted.
            var value = program.Stack.Pop();
            // The popped value is stored as the simulation value of this output's variable, so the
            // simulator can show it.
            _variableInfo.GetVariable(program).SetSimulationValue(value.Value);
            // A constant element that carries the device output's id for this index is emitted
            // with this element's FB type, so the program refers to the output.
            ConstantElement<int>.Create(typeFB, program.GetOutput(_indexOutput)).Build(program, compiler, context);
        }

        #endregion

        #region Implementation of IConfigurationParameters

        /// <summary>
        /// Интерфейсы параметров <see cref="IParameter"/>.
        /// </summary>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            // A new device parameter factory is made on each call. Cast is lazy, so an item that
            // is not a Parameter throws only when the result is enumerated.
            DeviceParameterFactory deviceParameterFactory = new DeviceParameterFactory();
            return _elementProperties.GetDeviceParameters(deviceParameterFactory).Cast<Parameter>();
        }

        /// <summary>
        /// Проверяет параметры.
        /// </summary>
        /// <param name="deviceCommunication">Коммуникация с устройством.</param>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        { }

        #endregion

        #region Implementation of IInputDynamicElement

        /// <summary>
        /// Имя модуля.
        /// </summary>
        public override string ModuleName => _moduleName;

        /// <summary>
        /// Имя компании.
        /// </summary>
        public override string Company => _company;

        /// <summary>
        /// Возвращает перечисления, типизированные<see cref="IVariableDescriptor"/>.Элемента модуля.
        /// </summary>
        /// <returns>Интерфейс перечисления, типизированного<see cref="IVariableDescriptor"/>.</returns>
        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Exactly one descriptor is yielded: the variable for this output.
            yield return _variableInfo;
        }

        /// <summary>
        /// Action when port type changed.
        /// </summary>
        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // Keeps the variable type the same as the port type, so the compiled variable matches
            // the wire connected to it.
            _variableInfo.TypeVariable = variableType;
        }

        protected override void SetState(byte[] simulationValue)
        {
            // Properties that implement IOutputStateProperty decide from the raw simulation bytes
            // whether the output is on; any other properties fall back to the base display of the
            // value.
            if (!(_elementProperties is IOutputStateProperty elementProperties))
            {
                base.SetState(simulationValue);
            }
            else
            {
                if (elementProperties.IsOn(simulationValue))
                {
                    SetTurnOnState();
                }
                else
                {
                    SetTurnOffState();
                }
            }
        }
        #endregion
    }
}
