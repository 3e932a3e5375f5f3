using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Вход модуля ввода-вывода, который описание модуля добавляет в схему.
    /// </summary>
    [Serializable]
    public abstract class BaseInputDynamicElement : BaseElementInput, IDynamicElement
    {
        protected BaseInputDynamicElement()
        {
        }

        protected BaseInputDynamicElement(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, FB.Const)
        {
        }

        protected BaseInputDynamicElement(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
        }

        /// <summary>
        /// Настройки входа, которые задаёт модуль.
        /// </summary>
        public abstract IDynamicElementProperties Properties { get; }

        /// <summary>
        /// Номер входа в модуле.
        /// </summary>
        public abstract int Index { get; }

        public abstract string ModuleName { get; }

        public abstract string Company { get; }

        /// <summary>
        /// Признак, что вход читает битовую маску; null - решает тип переменной входа.
        /// </summary>
        public bool? UsedBitMask { get; protected set; }

        /// <summary>
        /// Свойства настроек модуля, которые показывает окно свойств.
        /// </summary>
        public IEnumerable<PropertyDescriptor> GetPropertyDescriptors() =>
            Properties == null ? Enumerable.Empty<PropertyDescriptor>() : TypeDescriptor.GetProperties(Properties).Cast<PropertyDescriptor>();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            OnDeserialized();
        }

        /// <summary>
        /// Восстанавливает после загрузки то, что не сохраняется: дескриптор переменной и
        /// подписки на параметры модуля.
        /// </summary>
        protected virtual void OnDeserialized()
        {
        }

        /// <summary>
        /// Записывает в историю прежнее значение параметра модуля, чтобы изменение можно было
        /// отменить.
        /// </summary>
        protected void OnPropertyTypeValueChanged(object sender, string propertyName, object oldValue)
        {
            if (Drawing?.GetServiceOfType(typeof(HistoryManager)) is HistoryManager { Recorded: true } historyManager)
            {
                historyManager.Record(new PropertyChangedAction(sender, new StateProperty(propertyName, oldValue)));
            }
        }

        /// <summary>
        /// Без явного признака битовой маской читается вход с переменной двоичного типа.
        /// </summary>
        protected static bool DefineBitMaskByVariableType(VariableType variableType) => variableType == VariableType.Binary;

        /// <summary>
        /// Даёт портам элемента тип данных.
        /// </summary>
        public void SetPortType(VariableType type)
        {
            foreach (var port in Ports.Nodes.OfType<PortConnection>())
            {
                port.TypeLine = new PrimitivePortDataType(type);
            }
        }
    }
}
