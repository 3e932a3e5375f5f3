using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq;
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
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.DomainLayer.ExtensionModules;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using DomainTemplates;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Класс реализующий модульный выход
    /// </summary>
    [Serializable]
    internal sealed class ModuleOutputElement : BaseOutputDynamicElement, IConfigurationParameters
    {
        /// <summary>
        /// Индекс выхода
        /// </summary>
        private readonly int _indexOutput;
        /// <summary>
        /// Свойства элемента
        /// </summary>
        private readonly IDynamicElementProperties _elementProperties;
        /// <summary>
        /// Имя модуля
        /// </summary>
        private readonly string _moduleName;
        /// <summary>
        /// Имя компании
        /// </summary>
        private readonly string _company;
        /// <summary>
        /// Модель устройства в котором реализован данный инструмент
        /// </summary>
        private readonly IDeviceModuleModelInfo _deviceModuleModel;
        /// <summary>
        /// Информация о переменной
        /// </summary>
        [NonSerialized]
        private ModuleOutputVariableInfo _variableInfo;

        /// <summary>
        /// Модель устройства необходимая для компилятора
        /// </summary>
        internal IDeviceModuleModelInfo DeviceModuleModel => _deviceModuleModel;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ModuleOutputElement()
        {
        }

        /// <summary>
        /// Конструктор используемый при создании из библиотеки
        /// </summary>
        /// <param name="title">Заголовок элемента</param>
        /// <param name="outputDescription">Информация о выходе</param>
        /// <param name="moduleInfo">Информация о модуле расширения</param>
        /// <param name="variableInfo">Информация о компиляции переменных выхода</param>
        /// <param name="director">Технологии создания объекта</param>
        /// <param name="pointTopLeft">Точка создания левого верхнего угла</param>
        /// <param name="deviceModuleModel">Модель устройства модуля</param>
        public ModuleOutputElement(string title, IInputOutputDescription outputDescription, IInputOutputModule moduleInfo, ModuleOutputVariableInfo variableInfo, ElementBaseDirector director, NPointF pointTopLeft, IDeviceModuleModelInfo deviceModuleModel)
            : base(title, director, pointTopLeft, false, FB.Const)
        {
            // Library creation needs the module to also act as a model factory, since the
            // element's property model is built from the output description through it.
            if (!(moduleInfo is IInOutModelFactory modelFactory))
            {
                throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);
            }

            this._deviceModuleModel = deviceModuleModel;
            this._indexOutput = outputDescription.VariableIndex;
            this._variableInfo = variableInfo;
            // The property model is created for this exact output, so the element and its
            // properties always describe the same output.
            this._elementProperties = moduleInfo.CreateElementProperties(this, modelFactory.CreateModel(outputDescription));
            this.descriptor = string.Format("{0}{1} {2}", Resources.String64, title, _deviceModuleModel.Name);
            // Execution order is one-based, so output 0 runs as 1, output 3 as 4.
            orderExecution = _indexOutput + 1;
            // Marks the element as using a bit mask when the output description meets the bit-mask
            // rule; the flag is saved in the snapshot.
            this.UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(outputDescription);

            // Module name and company come from the MEF export metadata on the module's type, not
            // from the module instance.
            List<ExportMetadataAttribute> exportMetadatas = Attribute.GetCustomAttributes(moduleInfo.GetType(), typeof(ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();

            var moduleNameProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => ModuleName);
            // First throws if the module type has no metadata entry named after the ModuleName
            // property, so every exported module must declare one.
            ExportMetadataAttribute exportMetadataAttribute = exportMetadatas.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
            this._moduleName = exportMetadataAttribute.Value.ToString();

            var companyProperty = Jalmenex.General.ExtensionMethods.GetPropertyName(() => Company);
            // The same rule holds for the Company metadata entry.
            exportMetadataAttribute = exportMetadatas.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
            this._company = exportMetadataAttribute.Value.ToString();
        }

        /// <summary>
        /// Конструктор используемый при загрузке из схемы
        /// </summary>
        /// <param name="snapshot">Снимок схемы</param>
        /// <param name="moduleInfo">Информация о модуле</param>
        /// <param name="buildDirector">Технологии создания объекта</param>
        /// <param name="deviceDescription">Описание описывающее устройство</param>
        private  ModuleOutputElement(ModuleOutputElementSnapshot snapshot, IInputOutputModule moduleInfo, ElementBaseDirector buildDirector, DeviceDescription deviceDescription)
             : base(snapshot.ElementSnapshot, buildDirector)
        {
            this._indexOutput = snapshot.OutputVariableIndex;
            // The variable name is rebuilt from the device description instead of the snapshot,
            // with line breaks replaced by spaces so a two-line title becomes one name.
            this._variableInfo = new ModuleOutputVariableInfo(snapshot.VariableInfoSnapshot)
            {
                 NameVariable = deviceDescription.OutputDescriptions[snapshot.OutputVariableIndex].Title.Replace(Environment.NewLine, " ")
            };
            this._moduleName = snapshot.ModuleName;
            this._company = snapshot.Company;
            this.orderExecution = snapshot.ExecutionOrder;
            this.UsedBitMask = snapshot.UsedBitMask;

            // Loading needs a module that can deserialize the property model; otherwise the
            // element cannot be restored.
            if (!(moduleInfo is IModelDeserializable<IModelInfo> modelDeserializable))
            {
                throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
            }

            IModelInfo modelInfo=modelDeserializable.Deserialize(snapshot.ModelSerializedData);
            // A null model after deserialization is treated the same as a module that cannot
            // deserialize.
            if (modelInfo == null)
            {
                throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
            }

            this._elementProperties = moduleInfo.CreateElementProperties(this, modelInfo);
            // The extension module is not known yet while loading, so a placeholder is set and the
            // event passes a handle to this field so the field can be filled in once the module is
            // found.
            this._deviceModuleModel = NotResolvedDeviceModuleModel.Instance;
            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(snapshot.ExtensionModuleUId, this, ExtensionMethods.GetFieldHandle(typeof(ModuleOutputElement), nameof(_deviceModuleModel))));
        }

       /// <summary>
        /// Создает элемент из снимка.
        /// </summary>
        /// <param name="snapshot">Снимок <see cref="ModuleOutputElement"/>.</param>
        /// <param name="moduleInfo">Экземпляр <see cref="IInputOutputModule"/>.</param>
        /// <param name="deviceDescription">Экземпляр <see cref="DeviceDescription"/>.</param>
        /// <returns>Экземпляр <see cref="ModuleOutputElement"/>.</returns>
        internal static ModuleOutputElement FromSnapshot(ModuleOutputElementSnapshot snapshot, IInputOutputModule moduleInfo, DeviceDescription deviceDescription)
        {
            // Single requires exactly one input port in the saved element; the port's data type
            // decides the director's value type.
            VariableType dataType = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine.DataType;
            InputOutputDirector buildDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize, dataType, null, 10f);

            ModuleOutputElement element = new ModuleOutputElement(snapshot, moduleInfo, buildDirector, deviceDescription);
            // The saved geometry and ports are applied only after the constructor has set up the
            // fields.
            element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return element;
        }

        /// <summary>
        /// Создает <see cref="ModuleOutputElementSnapshot"/>.
        /// </summary>
        /// <returns>Созданный <see cref="ModuleOutputElementSnapshot"/>.</returns>
        public ModuleOutputElementSnapshot CreateSnapshot()
        {
            // The property model must be serializable; a null result stops saving rather than
            // writing a snapshot with no model data.
            string serializeData = (_elementProperties as IModelSerializable)?.Serialize();
            if (serializeData==null)
            {
                throw new InvalidOperationException();
            }

            return new ModuleOutputElementSnapshot(CreateElementSnapshot(), _indexOutput, _moduleName, _company, _deviceModuleModel.UniqueId, serializeData, orderExecution, UsedBitMask, _variableInfo.CreateSnapshot());
        }

        /// <summary>
        /// Создает информацию о переменной
        /// </summary>
        /// <param name="outputVariableIndex">Индекс выхода</param>
        /// <param name="nameVariable">Имя переменной</param>
        /// <param name="variableType">Тип переменной</param>
        /// <returns>Информация о переменно в виде <see cref="ModuleOutputVariableInfo"/></returns>
        private ModuleOutputVariableInfo CreateVariableInfo(int outputVariableIndex, string nameVariable, VariableType variableType)
        {
            // A type value of -1 is taken as unset and replaced with the default VariableType.
            return new ModuleOutputVariableInfo((int)variableType == -1 ? default(VariableType) : variableType, _deviceModuleModel, outputVariableIndex)
            {
                NameVariable = nameVariable
            }; ;
        }

        #region Overrides of BaseInputDynamicElement

        /// <summary>
        /// Возвращает коллекцию команд контекстного меню для элемента для конкретного представления <see cref="NDrawingView"/>.
        /// </summary>
        /// <returns>Интерфейс коллекции элементов <see cref="NCommand"/>.</returns>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Output elements offer no context-menu commands.
            yield break;
        }

        /// <summary>
        /// Возвращает подсказки
        /// </summary>
        /// <returns>Строка подсказки</returns>
        protected override string GetToolTipContent()
        {
            return _elementProperties.Comment.ToHtml();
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
        /// <param name="program">Экземпляр программы</param>
        /// <param name="compiler">Собственно компилятор</param>
        /// <param name="context">Контекст синхронизации</param>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            StackCell value = program.Stack.Pop();
            // Writes to the variable resolved for the current program, not the cached descriptor,
            // so the value reaches the module's real variable.
            BaseVariable variable = _variableInfo.GetRealVariable(program);
            // Pops the value produced by the input side; the stack must hold one value when the
            // output is built.
            variable.SetSimulationValue(value.Value);
            // Emits the variable id as an int constant so the generated code knows which variable
            // receives the value.
            ConstantElement<int>.Create(typeFB, variable.Id).Build(program, compiler, context);
        }

        #endregion

        #region Implementation of IConfigurationParameters

        /// <summary>
        /// Интерфейсы параметров <see cref="IParameter"/>.
        /// </summary>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            yield break;
        }

        /// <summary>
        /// Возвращает измененные конфигурационные параметры
        /// </summary>
        /// <param name="parameterFactory">фабрика параметров устройства</param>
        /// <returns>Список измененых конфигурационных параметров</returns>
        public IEnumerable<Parameter> GetConfigurationParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }

        /// <summary>
        /// Проверяет параметры
        /// </summary>
        /// <param name="deviceCommunication">Коммуникация с устройством</param>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        { }

        #endregion

        #region Implementation of IInputDynamicElement

        public override string ModuleName => _moduleName;

        /// <summary>
        /// Наименование компании
        /// </summary>
        public override string Company => _company;

        #region Overrides of BaseInputDynamicElement

        /// <summary>
        /// Трансформация в описание.
        /// </summary>
        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            // The descriptor is rebuilt on every title change so it matches the new title and the
            // module name.
            descriptor = string.Format("{0}{1} {2}", Resources.String64, title, _deviceModuleModel.Name);
        }

        /// <summary>
        /// Возвращает свойства элемента.
        /// </summary>
        public override IDynamicElementProperties Properties => _elementProperties;

        /// <summary>
        /// Получает индекс выхода.
        /// </summary>
        public override int Index => _indexOutput;

        /// <summary>
        /// Возвращает перечисления, типизированные<see cref="IVariableDescriptor"/>.Элемента модуля.
        /// </summary>
        /// <returns>Интерфейс перечисления, типизированного<see cref="IVariableDescriptor"/>.</returns>
        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return _variableInfo;
        }

        #endregion

        /// <summary>
        /// Action when port type changed.
        /// </summary>
        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // Keeps the variable type matching the port type after the connected line changes it.
            _variableInfo.TypeVariable = variableType;
        }

        #endregion
    }
}
