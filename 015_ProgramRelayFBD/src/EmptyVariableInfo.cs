/*
 * Defines a serializable singleton that stands for "no variable": every member returns a fixed
 * value or does nothing, so the object never changes. The only instance is created once and
 * exposed through Instance, and the private constructor keeps other code from making more. Cloning
 * returns that same instance, and deserialization resolves to it through IObjectReference. Adding
 * or removing references is ignored, and the reference list is always empty.
 */
using Jalmenex.ExternalInterfaces.Properties;

using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;

using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    [Serializable]
    internal sealed class EmptyVariableInfo : 
        BaseVariableInfo, 
        IObjectReference,
        IVariableStyleName
    {
        /// <summary>
        /// The single shared instance, created when the type is initialized; Instance,
        /// CloneWithNewId and GetRealObject all return it.
        /// </summary>
        [NonSerialized]
        private static readonly EmptyVariableInfo _empty = new EmptyVariableInfo();

        internal static EmptyVariableInfo Instance
        {
            get { return _empty; }
        }

        #region Свойства

        public override bool IsRetain
        {
            get { return false; }
            // Assigned values are discarded, so IsRetain stays false.
            set { }
        }

        public override bool IsVirtual
        {
            get { return true; }
        }

        public override bool IsEmpty
        {
            get { return true; }
        }

        #endregion Свойства

        #region Конструкторы

        /// <summary>
        /// Every empty variable carries Guid.Empty as its id.
        /// </summary>
        private EmptyVariableInfo() : base(Guid.Empty)
        {
        }

        #endregion Конструкторы

        #region Переопределенные методы

        /// <inheritdoc/>
        protected override VariableType GetVariableType()
        {
            // Returns -1 cast to VariableType; SetVariableType ignores its argument, so this
            // result never changes.
            return (VariableType)(-1);
        }

        /// <inheritdoc/>
        protected override void SetVariableType(VariableType variableType)
        {
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            // Returns the existing instance instead of a copy with a new id, so only one object
            // exists.
            return _empty;
        }

        /// <inheritdoc/>
        protected override VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue)
        {
            // Returns null instead of building a type-changed event.
            return null;
        }

        /// <inheritdoc/>
        protected override VariableNameChangedEvent CreateNameChangedEvent()
        {
            return null;
        }

        /// <inheritdoc />
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // Always null: the empty variable maps to no variable in the program.
            return null;
        }

        /// <inheritdoc/>
        public string GetVariableStyle()
        {
            // A fixed style name, returned whatever the context.
            return "WHITE";
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Resources.EmptyVariable;
        }

        #endregion Переопределенные методы

        #region Интерфейс IObjectReference

        /// <inheritdoc />
        public object GetRealObject(StreamingContext context)
        {
            // After deserialization, the formatter swaps the newly built object for the shared
            // instance, so the result equals Instance again.
            return _empty;
        }

        #endregion Интерфейс IObjectReference

        #region Работа со ссылками

        /// <summary>
        /// Добавить ссылку на переменную.
        /// </summary>
        /// <param name="reference">Ссылка.</param>
        public override void AddVariableReference(BaseReferenceToVariableDescriptor reference)
        {
        }
        
        /// <summary>
        /// Удалить все ссылки на переменную, связанные с указанным объектом.
        /// </summary>
        /// <param name="target">Объект.</param>
        public override void RemoveAllVariableReferences(object target)
        {
        }

        /// <summary>
        /// Удалить ссылку на переменную.
        /// </summary>
        /// <param name="reference">Ссылка с переменной.</param>
        public override void RemoveVariableReference(BaseReferenceToVariableDescriptor reference)
        {
        }

        /// <inheritdoc/>
        public override int RemoveExternalReference(object target)
        {
            // Reports zero removed references because none are ever stored.
            return 0;
        }

        /// <summary>
        /// Получить перечисление ссылок на переменную.
        /// </summary>
        /// <returns>Перечисление.</returns>
        public override IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
        {
            // Yields an empty sequence and never returns null.
            yield break;
        }

        /// <inheritdoc />
        protected override string GetNameVariable()
        {
            // The name is always the empty string.
            return string.Empty;
        }

        #endregion Работа со ссылками
    }
}
