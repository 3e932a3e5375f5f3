using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Выход модуля ввода-вывода, который описание модуля добавляет в схему.
    /// </summary>
    [Serializable]
    public abstract class BaseOutputDynamicElement : BaseElementOutput, IDynamicElement
    {
        protected BaseOutputDynamicElement()
        {
        }

        protected BaseOutputDynamicElement(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type)
        {
        }

        protected BaseOutputDynamicElement(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
        }

        /// <summary>
        /// Настройки выхода, которые задаёт модуль.
        /// </summary>
        public abstract IDynamicElementProperties Properties { get; }

        /// <summary>
        /// Номер выхода в модуле.
        /// </summary>
        public abstract int Index { get; }

        public abstract string ModuleName { get; }

        public abstract string Company { get; }

        /// <summary>
        /// Признак, что выход пишет битовую маску; null - решает тип переменной выхода.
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
        /// Восстанавливает после загрузки то, что не сохраняется: дескриптор переменной выхода.
        /// </summary>
        protected virtual void OnDeserialized()
        {
        }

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
