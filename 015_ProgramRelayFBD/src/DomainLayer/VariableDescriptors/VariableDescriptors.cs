/*
 * Holds the variable-side reference bookkeeping for array elements. SafeReferenceCounter wraps a
 * caller-owned list under a lock and tells each reference when it is attached to or detached from
 * a variable by id. ArrayElementVariableInfo describes one element of an array variable: its name,
 * retain, virtual and writing-element state come from its Parent, and every reference added or
 * removed on the element is mirrored into the parent's element-reference records.
 * ArrayElementVariableSnapshot stores only the parent's id, so an element rebuilt from a snapshot
 * or cloned has no Parent until BindToParent is called.
 */
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

public sealed class SafeReferenceCounter
{
    private readonly IList<BaseReferenceToVariableDescriptor> _referenceCounter;

    private readonly object _referencesLock = new();

    public SafeReferenceCounter(
        IList<BaseReferenceToVariableDescriptor> referenceCounter)
    {
        // The list is not copied; Add and Remove change the caller's list in place.
        _referenceCounter = referenceCounter ?? throw new ArgumentNullException(nameof(referenceCounter));
    }

    internal void Add(BaseReferenceToVariableDescriptor reference, Guid variableUniqueId)
    {
        Monitor.Enter(_referencesLock);
        // A reference already in the list (by IndexOf equality) is ignored and is not notified a
        // second time.
        if (_referenceCounter.IndexOf(reference) < 0)
        {
            _referenceCounter.Add(reference);
            reference.OnAddedToVariable(variableUniqueId);
        }

        Monitor.Exit(_referencesLock);
    }

    internal IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
    {
        Monitor.Enter(_referencesLock);
        // Returns a copy taken under the lock, so callers can enumerate it while other threads add
        // or remove.
        BaseReferenceToVariableDescriptor[] references = _referenceCounter.ToArray();
        Monitor.Exit(_referencesLock);
        return references;
    }

    internal bool Remove(BaseReferenceToVariableDescriptor reference, Guid variableUniqueId)
    {
        Monitor.Enter(_referencesLock);
        bool result = _referenceCounter.Remove(reference);
        // The reference is notified even when it was not in the list; only the returned flag shows
        // whether anything was removed.
        reference.OnRemovedFromVariable(variableUniqueId);
        Monitor.Exit(_referencesLock);
        return result;
    }

    internal int RemoveAll(Guid variableUniqueId, Predicate<BaseReferenceToVariableDescriptor>? predicate = null)
    {
        // The snapshot is taken after the lock is acquired.
        Monitor.Enter(_referencesLock);
        // A null predicate selects every reference; for example, three stored references with a
        // predicate matching two removes and notifies those two and returns 2.
        List<BaseReferenceToVariableDescriptor> references = predicate != null
                                                                 ? _referenceCounter.Where(item => predicate(item))
                                                                     .ToList()
                                                                 : _referenceCounter.ToList();
        foreach (BaseReferenceToVariableDescriptor item in references)
        {
            _referenceCounter.Remove(item);
            item.OnRemovedFromVariable(variableUniqueId);
        }

        Monitor.Exit(_referencesLock);
        // Counts the references that matched and were removed.
        return references.Count;
    }
}

[Serializable]
public sealed class ArrayElementVariableInfo : StandardVariableInfo,
                                               IVariableStyleName,
                                               IArrayElementVariableInfo
{
    /// <summary>
    /// The element's own data type, initially the parent array's ElementType.
    /// </summary>
    private VariableType _typeVariable;

    public ArrayVariableInfo? Parent { get; private set; }

    /// <summary>
    /// A new element gets a fresh id and is bound to its parent immediately, unlike the snapshot
    /// and clone paths.
    /// </summary>
    public ArrayElementVariableInfo(
        ArrayVariableInfo parent,
        IReadOnlyList<int> elementIndexes)
        : this(Guid.NewGuid(), parent.ArrayType.ElementType)
    {
        ElementIndexes = elementIndexes;
        Parent = parent;
        ParentUniqueId = Parent.UniqueId;
    }

    private ArrayElementVariableInfo(
        Guid uniqueId,
        VariableType variableType = default)
        : base(uniqueId)
    {
        _typeVariable = variableType;
        // Converts the default value to the element's type so it matches from the start.
        _defaultValue.ConvertToNewType(_typeVariable);
    }

    /// <summary>
    /// Parent stays null here; only ParentUniqueId is restored, so BindToParent must run before any
    /// member that dereferences Parent.
    /// </summary>
    public ArrayElementVariableInfo(ArrayElementVariableSnapshot snapshot)
        : base(snapshot.VariableSnapshot)
    {
        _typeVariable = snapshot.DataType;
        _defaultValue.ConvertToNewType(_typeVariable);
        NameVariable = snapshot.Name;
        ElementIndexes = snapshot.ElementIndexes;
        ParentUniqueId = snapshot.ArrayVariableUniqueId;
    }

    public ArrayElementVariableSnapshot CreateSnapshot()
    {
        return new ArrayElementVariableSnapshot(
            CreateVariableSnapshot(),
            NameVariable,
            _typeVariable,
            ElementIndexes,
            ParentUniqueId);
    }

    /// <summary>
    /// Binding is allowed only once; a second call throws InvalidOperationException.
    /// </summary>
    public void BindToParent(ArrayVariableInfo parent)
    {
        if (Parent != null)
        {
            throw new InvalidOperationException();
        }

        Parent = parent;
        ParentUniqueId = Parent.UniqueId;
    }

    public IReadOnlyList<int> ElementIndexes { get; set; }

    /// <summary>
    /// The parent's array type maps the index list to a single position, which GetRealVariable uses
    /// to pick from the device array's Elements.
    /// </summary>
    public int ElementIndex => Parent!.ArrayType.GetRationedElementIndex(ElementIndexes);

    public Guid ParentUniqueId { get; private set; }

    public BaseVariable? GetParentRealVariable(ProgramCode program)
    {
        return Parent?.GetRealVariable(program);
    }

    public IEnumerable<BaseReferenceToVariableDescriptor> GetParentReferences()
    {
        return Parent!.GetReferences();
    }

    public override bool IsVirtual => Parent!.IsVirtual;

    /// <summary>
    /// Array elements always report the Ram meta type regardless of the parent.
    /// </summary>
    public override VariableMetaType MetaType => VariableMetaType.Ram;

    public override bool IsRetain
    {
        get => Parent!.IsRetain;
        // Retain is controlled only through the parent, so setting it on an element throws.
        set => throw new InvalidOperationException();
    }

    public override BaseVariableInfo CloneWithNewId()
    {
        // The clone copies the index list and ParentUniqueId but not Parent, so it must be bound
        // before use; assigning NameVariable has no effect because SetNameVariable ignores it.
        return new ArrayElementVariableInfo(Guid.NewGuid(), _typeVariable)
        {
            NameVariable = NameVariable,
            Comment = Comment,
            DefaultValue = (ValuePropertyEx)DefaultValue.Clone(),
            ElementIndexes = ElementIndexes.ToList(),
            ParentUniqueId = ParentUniqueId,
            _ownerUniqueId = _ownerUniqueId
        };
    }

    public override BaseVariable GetRealVariable(ProgramCode program)
    {
        // When the parent has a known index (not -1) the array is read straight from the program;
        // otherwise the parent resolves its own device variable.
        int index = Parent!.GetVariableIndex();
        DeviceArrayVariable? arrayVariable = index != -1
                                                 ? program.GetVariable(index) as DeviceArrayVariable
                                                 : Parent!.GetRealVariable(program) as DeviceArrayVariable;
        if (arrayVariable == null)
        {
            // Returns null when the resolved variable is not a DeviceArrayVariable; an empty
            // element slot instead throws.
            return null!;
        }

        return arrayVariable.Elements[ElementIndex] ?? throw new InvalidOperationException();
    }

    protected override void SetNameVariable(string name)
    {
        // do nothing, because variable name is generated in the get method
    }

    protected override string GetNameVariable()
    {
        if (Parent == null)
        {
            return string.Empty;
        }

        // Builds one bracket group per index, e.g. parent "Arr" with indexes [1, 2] gives
        // "Arr[1][2]".
        string conIndex = ElementIndexes.Select(index => $"[{index}]")
            .Aggregate((index1, index2) => index1 + index2);
        return Parent.NameVariable + conIndex;
    }

    protected override VariableType GetVariableType()
    {
        return _typeVariable;
    }

    protected override void SetVariableType(VariableType variableType)
    {
        _typeVariable = variableType;
    }

    /// <summary>
    /// Counts as written if either the element itself or its parent array has a writing element.
    /// </summary>
    internal override bool HasWritingElement => WritingElement != null || Parent!.WritingElement != null;

    public override void InitializeVariableReferences(
        IEnumerable<BaseReferenceToVariableDescriptor> references)
    {
        // Materialized once so the same references go to the base and to the parent, even if the
        // source sequence is lazy.
        BaseReferenceToVariableDescriptor[] referencesArray = references.ToArray();
        base.InitializeVariableReferences(referencesArray);

        foreach (BaseReferenceToVariableDescriptor reference in referencesArray)
        {
            // Each reference is also recorded on the parent together with this element.
            Parent!.AddElementReference(reference, this);
        }
    }

    public override void AddVariableReference(BaseReferenceToVariableDescriptor reference)
    {
        base.AddVariableReference(reference);
        Parent!.AddElementReference(reference, this);
    }

    public override void RemoveVariableReference(BaseReferenceToVariableDescriptor reference)
    {
        base.RemoveVariableReference(reference);
        Parent!.RemoveElementReference(reference);
    }

    public override int RemoveExternalReference(object target)
    {
        int result = base.RemoveExternalReference(target);
        // Parent records are removed by this element's id with the same external-and-target test,
        // but only the base count is returned.
        Parent!.RemoveElementReferencesByCondition(
            _uniqueId, item => item.IsExternal() && item.EqualsTarget(target));
        return result;
    }

    protected internal override int RemoveInternalReference(object target)
    {
        int result = base.RemoveInternalReference(target);
        Parent!.RemoveElementReferencesByCondition(
            _uniqueId, item => item.IsInternal() && item.EqualsTarget(target));
        return result;
    }

    public override void RemoveAllVariableReferences(object target)
    {
        base.RemoveAllVariableReferences(target);
        Parent!.RemoveElementReferencesByCondition(_uniqueId, item => item.EqualsTarget(target));
    }

    public override void RemoveVariableReferenceByPropertyName(object target, string propertyName)
    {
        // Looked up before the base removal, because afterwards the reference no longer appears in
        // GetReferences and the parent record could not be found.
        BaseVariableReferenceFromProperty? refNameProperty = GetReferences()
            .OfType<BaseVariableReferenceFromProperty>()
            .FirstOrDefault(item => (item.PropertyName == propertyName) && item.EqualsTarget(target));
        base.RemoveVariableReferenceByPropertyName(target, propertyName);
        if (refNameProperty != null)
        {
            Parent!.RemoveElementReference(refNameProperty);
        }
    }

    protected override VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue)
    {
        // обработка события структурной ссылки в элементе массива в
        // данный момент не поддерживается
        return null!;
    }

    string IVariableStyleName.GetVariableStyle() => "WHITE";

    /// <summary>
    /// The display text comes from the VariableNameTemplate resource applied to the generated name.
    /// </summary>
    public override string ToString()
    {
        return string.Format(Resources.VariableNameTemplate, NameVariable);
    }
}

/// <summary>
/// Immutable record of what ArrayElementVariableInfo needs to rebuild itself: the base variable
/// snapshot, name, type, indexes and the parent array's id.
/// </summary>
public sealed class ArrayElementVariableSnapshot
{
    public VariableSnapshot VariableSnapshot { get; }

    public string Name { get; }

    public VariableType DataType { get; }

    public IReadOnlyList<int> ElementIndexes { get; }

    public Guid ArrayVariableUniqueId { get; }

    public ArrayElementVariableSnapshot(
        VariableSnapshot variableSnapshot,
        string name,
        VariableType dataType,
        IReadOnlyList<int> elementIndexes,
        Guid arrayVariableUniqueId)
    {
        VariableSnapshot = variableSnapshot;
        Name = name;
        DataType = dataType;
        ElementIndexes = elementIndexes;
        ArrayVariableUniqueId = arrayVariableUniqueId;
    }
}
