using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Блок, функциональный блок которого задаётся после создания.
        /// </summary>
        protected Element(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput)
            : this(title, buildDirector, pointTopLeft, isInvertOutput, FB.SYSTEM_RESERVED)
        {
        }

        /// <summary>
        /// Кладёт в программу постоянное значение - уставку блока, которая не подаётся на вход
        /// линией.
        /// </summary>
        protected static void BuildConstant(ProgramCode program, int value)
        {
            var bytes = BitConverter.GetBytes(value);
            program.AddConstantBlockToCode(bytes);
            program.AddFunctionalBlockToCode(FB.LoadConstant);
            Simulator.Methods.Blocks[FB.LoadConstant].Invoke(program, bytes);
        }

        /// <summary>
        /// Элемент списка блоков устройства описывает этот блок: тот же функциональный блок и тот
        /// же класс.
        /// </summary>
        public bool Equals(ItemElements item) => item != null && item.TypeFB == typeFB && item.NameType == GetType().Name;

        /// <summary>
        /// Блок перестраивает надписи под новый шрифт схемы.
        /// </summary>
        public virtual void OnFontChanged()
        {
        }

        /// <summary>
        /// Вставка блока в схему; блок, который нельзя вставить в эту схему, сообщает об этом.
        /// </summary>
        public virtual bool CanPasteToDocument(DrawingDocument destination) => true;

        /// <summary>
        /// Признак, что свойства блока можно менять там, где он стоит.
        /// </summary>
        internal virtual bool CanEditElementProperty() => true;

        /// <summary>
        /// Что делает блок, когда его отсоединяют от связанного с ним не линией; null - ничего.
        /// </summary>
        internal virtual BaseDisconnectBehavior GetDisconnectBehavior() => null;
    }
}
