/*
 * Keeps a project variable's identity, owner, comment, default value and the list of references
 * that use it. Name and type are reached only through hooks that subclasses override. The name,
 * type and comment setters do nothing when the value is unchanged. When the name or type does
 * change, they raise a domain event built by an overridable factory. Reference changes go through
 * a lazily made SafeReferenceCounter over the serialized list. ReferencesChanged fires after an
 * add, or after a remove that actually took something away. The writer and readers of the variable
 * are not stored separately; they are found among the document references by their
 * ReferenceAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Variable of the project: its identity, name, type, comment and default value, and the
    /// references of the elements, containers and screens that use it. Each kind keeps its name and
    /// type where it likes and makes its variable of the program in its own way.
    /// </summary>
    [Serializable]
    public abstract class BaseVariableInfo : IVariableDescriptor, IVariableStorage
    {
        /// <summary>
        /// Passed with every add and remove on the reference counter, so it must stay fixed for the
        /// life of the object.
        /// </summary>
        protected Guid _uniqueId;
        protected Guid _ownerUniqueId;
        protected ValuePropertyEx _defaultValue;
        /// <summary>
        /// -1 is the value ResetIndex puts back when the next build has to make a new variable of
        /// the program.
        /// </summary>
        protected int _indexVariable = -1;
        private string _comment = string.Empty;
        /// <summary>
        /// This list is the serialized store of references. The counter below is not serialized and
        /// is rebuilt around this same list on first use.
        /// </summary>
        private readonly List<BaseReferenceToVariableDescriptor> _references = new List<BaseReferenceToVariableDescriptor>();
        [NonSerialized]
        private SafeReferenceCounter _referenceCounter;

        protected BaseVariableInfo(Guid variableUniqueId)
        {
            _uniqueId = variableUniqueId;
            // A new variable starts with a default value of 0.
            _defaultValue = new ValuePropertyEx(0);
        }

        /// <summary>
        /// Restores from a snapshot. A null comment becomes the empty string and a null default
        /// value becomes 0, so the getters never return null for these after a restore.
        /// </summary>
        protected BaseVariableInfo(VariableSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _ownerUniqueId = snapshot.OwnerUniqueId;
            _comment = snapshot.Comment ?? string.Empty;
            _defaultValue = new ValuePropertyEx(snapshot.DefaultValue ?? 0);
        }

        public Guid UniqueId => _uniqueId;

        /// <summary>
        /// The document (project, macro) the variable belongs to.
        /// </summary>
        public Guid OwnerUniqueId
        {
            get => _ownerUniqueId;
            set => _ownerUniqueId = value;
        }

        public string NameVariable
        {
            get => GetNameVariable();
            set
            {
                // Culture-sensitive comparison: assigning an equal name neither calls
                // SetNameVariable nor raises an event.
                if (string.Equals(GetNameVariable(), value, StringComparison.CurrentCulture))
                {
                    return;
                }

                SetNameVariable(value);
                // The event is made after the new name is set. An override that returns null
                // suppresses the event.
                var changedEvent = CreateNameChangedEvent();
                if (changedEvent != null)
                {
                    DomainEvents.Raise(changedEvent);
                }
            }
        }

        public VariableType TypeVariable
        {
            get => GetVariableType();
            set
            {
                var oldValue = GetVariableType();
                // An unchanged type, or a veto from OnTypeVariableChanging, leaves the type as it
                // was and raises nothing.
                if (oldValue == value || !OnTypeVariableChanging(value))
                {
                    return;
                }

                // The event must be built before SetVariableType. The base factory reads the old
                // type through GetVariableType, so reversing these two lines would record the new
                // type as both old and new.
                var changedEvent = CreateTypeChangedEvent(value);
                SetVariableType(value);
                if (changedEvent != null)
                {
                    DomainEvents.Raise(changedEvent);
                }
            }
        }

        public virtual string Comment
        {
            get => _comment;
            set
            {
                if (string.Equals(_comment, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                // OnCommentChanged runs only on a real change, never on reassigning the same text.
                _comment = value;
                OnCommentChanged();
            }
        }

        public ValuePropertyEx DefaultValue
        {
            get => _defaultValue;
            set => _defaultValue = value;
        }

        public abstract bool IsRetain { get; set; }

        /// <summary>
        /// A virtual variable takes no memory of the device.
        /// </summary>
        public abstract bool IsVirtual { get; }

        public virtual bool IsEmpty => false;

        public virtual VariableMetaType MetaType => VariableMetaType.None;

        /// <summary>
        /// The type of port that the variable can be linked to.
        /// </summary>
        public virtual PortDataType AcceptablePortType => new PrimitivePortDataType(TypeVariable);

        /// <summary>
        /// Any reference at all counts as use, whether it is internal or external, reads or writes.
        /// </summary>
        public virtual bool IsUsedInProject => GetReferencesCounter().GetReferences().Any();

        /// <summary>
        /// The element of the scheme that writes the variable.
        /// </summary>
        public Element WritingElement => GetReferencesCounter().GetReferences()
            .OfType<VariableReferenceFromDocument>()
            .Where(reference => reference.ReferenceAction == ReferenceAction.WriteValue)
            .Select(reference => reference.Element)
            .FirstOrDefault();

        /// <summary>
        /// Takes the first writing reference; false when no document reference has
        /// ReferenceAction.WriteValue.
        /// </summary>
        internal virtual bool HasWritingElement => WritingElement != null;

        /// <summary>
        /// The elements of the scheme that read the variable.
        /// </summary>
        public IEnumerable<Element> GetReadVariables() => GetReferencesCounter().GetReferences()
            .OfType<VariableReferenceFromDocument>()
            .Where(reference => reference.ReferenceAction == ReferenceAction.Read)
            .Select(reference => reference.Element);

        public abstract BaseVariableInfo CloneWithNewId();

        public abstract BaseVariable GetRealVariable(ProgramCode program);

        public IRealVariable GetVariable(ProgramCode program) => GetRealVariable(program);

        public virtual IEnumerable<BaseReferenceToVariableDescriptor> GetReferences() => GetReferencesCounter().GetReferences();

        /// <summary>
        /// Raised when a reference is added or removed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ReferencesChanged;

        /// <summary>
        /// Adds every given reference and then raises ReferencesChanged once. The event is raised
        /// even when the sequence is empty.
        /// </summary>
        public virtual void InitializeVariableReferences(IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            foreach (var reference in references)
            {
                GetReferencesCounter().Add(reference, _uniqueId);
            }

            OnReferencesChanged();
        }

        public virtual void AddVariableReference(BaseReferenceToVariableDescriptor reference)
        {
            // The event is raised unconditionally after the add, regardless of what the counter
            // did with the reference.
            GetReferencesCounter().Add(reference, _uniqueId);
            OnReferencesChanged();
        }

        public virtual void RemoveVariableReference(BaseReferenceToVariableDescriptor reference)
        {
            // ReferencesChanged is raised only when the counter reports that it removed the
            // reference.
            if (GetReferencesCounter().Remove(reference, _uniqueId))
            {
                OnReferencesChanged();
            }
        }

        /// <summary>
        /// Like the removals below, this goes through RemoveReferences, which reports one event for
        /// the whole batch.
        /// </summary>
        public virtual void RemoveAllVariableReferences(object target) => RemoveReferences(item => item.EqualsTarget(target));

        public virtual int RemoveExternalReference(object target) => RemoveReferences(item => item.IsExternal() && item.EqualsTarget(target));

        protected internal virtual int RemoveInternalReference(object target) => RemoveReferences(item => item.IsInternal() && item.EqualsTarget(target));

        public virtual void RemoveVariableReferenceByPropertyName(object target, string propertyName) =>
            RemoveReferences(item => item is BaseVariableReferenceFromProperty fromProperty && fromProperty.PropertyName == propertyName && item.EqualsTarget(target));

        public BaseReferenceToVariableDescriptor FindReferenceByTarget(object target) =>
            GetReferences().FirstOrDefault(item => item.EqualsTarget(target));

        /// <summary>
        /// Makes the element the one writer of the variable; the references of the former writers
        /// are dropped.
        /// </summary>
        public void SetWritingElement(Element element, string propertyName)
        {
            // ToList copies the writers first, because RemoveVariableReference changes the
            // collection that is being enumerated. Each removal raises its own ReferencesChanged,
            // and the add raises one more. For example, with two former writers the event fires
            // three times.
            foreach (var reference in GetReferences().OfType<VariableReferenceFromDocument>()
                         .Where(item => item.ReferenceAction == ReferenceAction.WriteValue).ToList())
            {
                RemoveVariableReference(reference);
            }

            // The new writer is always added as a Scheme document reference, even if there was no
            // earlier writer.
            AddVariableReference(new VariableReferenceFromDocument(element, propertyName, ReferenceToDocumentType.Scheme, ReferenceAction.WriteValue));
        }

        public void RemoveWritingVariable(Element element) => RemoveDocumentReferences(element, ReferenceAction.WriteValue);

        public void AddReadingElement(Element element, string propertyName) =>
            AddVariableReference(new VariableReferenceFromDocument(element, propertyName, ReferenceToDocumentType.Scheme, ReferenceAction.Read));

        public void RemoveReadingElement(Element element) => RemoveDocumentReferences(element, ReferenceAction.Read);

        /// <summary>
        /// The places that use the variable as a numbered list, one a line.
        /// </summary>
        public string GetNumericListReferences() =>
            string.Join("<br/>", GetReferences().Select((reference, index) => $"{index + 1}. {reference.GetPath()}"));

        /// <summary>
        /// Forgets the variable of the program made by the last build, so that the next build makes
        /// a new one.
        /// </summary>
        internal static void ResetIndex(BaseVariableInfo variableInfo) => variableInfo._indexVariable = -1;

        /// <summary>
        /// Matches only document references with the given action on the given element, so a read
        /// and a write by the same element are removed independently.
        /// </summary>
        private void RemoveDocumentReferences(Element element, ReferenceAction action) =>
            RemoveReferences(item => item is VariableReferenceFromDocument fromDocument && fromDocument.ReferenceAction == action && item.EqualsTarget(element));

        private int RemoveReferences(Predicate<BaseReferenceToVariableDescriptor> predicate)
        {
            // The count goes back to callers such as RemoveExternalReference. A count of 0 raises
            // no event.
            int count = GetReferencesCounter().RemoveAll(_uniqueId, predicate);
            if (count > 0)
            {
                OnReferencesChanged();
            }

            return count;
        }

        private void OnReferencesChanged() => ReferencesChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The type can change only when every holder of a reference accepts the new one.
        /// </summary>
        public bool CanChangeVariableType(VariableType newType) =>
            GetReferencesCounter().GetReferences().All(reference => reference.CanChangeVariableType(newType));

        /// <summary>
        /// When DefaultValue has been set to null, the snapshot stores null, and restoring it gives
        /// 0.
        /// </summary>
        protected VariableSnapshot CreateVariableSnapshot() =>
            new VariableSnapshot(_uniqueId, _ownerUniqueId, _comment, _defaultValue?.Value);

        protected abstract VariableType GetVariableType();

        protected abstract void SetVariableType(VariableType variableType);

        /// <summary>
        /// Subclasses that keep a name override both hooks; the base getter returns the empty
        /// string and the base setter does nothing.
        /// </summary>
        protected virtual string GetNameVariable() => string.Empty;

        protected virtual void SetNameVariable(string value)
        {
        }

        /// <summary>
        /// Called before the type changes; false keeps the old type.
        /// </summary>
        protected virtual bool OnTypeVariableChanging(VariableType newValue) => true;

        /// <summary>
        /// The base event carries old type, new type and the variable's id. It is called before the
        /// type is set, so GetVariableType still returns the old type here.
        /// </summary>
        protected virtual VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue) =>
            new VariableTypeChangedEvent(GetVariableType(), newValue, _uniqueId);

        protected virtual VariableNameChangedEvent CreateNameChangedEvent() => new VariableNameChangedEvent(_uniqueId);

        protected virtual void OnCommentChanged()
        {
        }

        /// <summary>
        /// Created on first access, which also covers objects that come back from deserialization
        /// with this field null.
        /// </summary>
        private SafeReferenceCounter GetReferencesCounter() => _referenceCounter ??= new SafeReferenceCounter(_references);
    }
}
