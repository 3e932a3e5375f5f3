using System;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Вход модуля ввода-вывода, который описание модуля добавляет в схему.
    /// </summary>
    [Serializable]
    public abstract class BaseInputDynamicElement : BaseElementInput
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
    }
}
