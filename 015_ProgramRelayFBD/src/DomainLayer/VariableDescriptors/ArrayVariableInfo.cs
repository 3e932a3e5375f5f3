/*
 * Describes an array variable in the diagram model and turns it into a program variable when code
 * is built. The ArrayType setter resizes the default values and converts them whenever the array
 * shape changes. A concurrent map links each reference to an individual element to that element's
 * descriptor. IsVirtual, WritingArrayElements and IsUsedInProject are all computed from this map
 * together with the base references. GetRealVariable creates the device variable once, caches its
 * index and passes grouped element references to the program.
 */
using Nevron.UI.WinForm.Docking;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.BoundaryObjects;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Helper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    [Serializable]
    public sealed class ArrayVariableInfo : StandardVariableInfo, IVariableStyleName,
        IArrayVariableInfo
    {
        private bool _isRetain;
        private string _name;
        private VariableType _typeVariable;
        /// <summary>
        /// Null until the setter first runs, which is how the setter tells the first construction
        /// apart from a later change of shape.
        /// </summary>
        private ArrayType _arrayType;

        /// <summary>
        /// Not serialized; both constructors create it, and deserialization recreates it empty.
        /// </summary>
        [field: NonSerialized]
        private ConcurrentDictionary<BaseReferenceToVariableDescriptor, ArrayElementVariableInfo>
            _arrayElementsReferences;

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserializedRestoreReferences(System.Runtime.Serialization.StreamingContext context)
        {
            _arrayElementsReferences ??= new ConcurrentDictionary<BaseReferenceToVariableDescriptor, ArrayElementVariableInfo>();
        }

        public ArrayType ArrayType
        {
            get => _arrayType;

            // Keeps the existing defaults where the index still fits, pads with "0" and converts
            // each value to the new element type. For example, defaults [1,2,3] resized to length
            // 5 become [1,2,3,0,0], and resized to 2 become [1,2].
            set
            {
                // On first assignment there is no old type, so the fallback length comes from the
                // new type.
                var length = _arrayType?.GetLength() ?? value.GetLength();
                // If the current default is not an object array, the setter falls back to a row of
                // "0" strings of that length.
                var values = (_defaultValue.Value as object[]) ??
                             Enumerable.Repeat("0", length).ToArray();

                var oldValue = _arrayType;
                _arrayType = value;
                var convertValues = new object[_arrayType.GetLength()];

                for (var i = 0; i < convertValues.Length; i++)
                {
                    var stringValue = i < values.Length ? values[i] : "0";
                    convertValues[i] = VariableValueConverter.Instance.ConvertTo(stringValue,_arrayType.ElementType);
                }

                _defaultValue.Value = convertValues;

                // The event carries both the old shape and the new one, and the old one is null on
                // first construction.
                DomainEvents.Raise(new ArrayTypeChangedEvent(UniqueId, oldValue, _arrayType));
            }
        }

        /// <summary>
        /// Returns the elements that write to individual array items, highest element index first.
        /// Only document references whose action is WriteValue are included.
        /// </summary>
        internal IEnumerable<Element> WritingArrayElements =>
            _arrayElementsReferences.OrderByDescending(pair => pair.Value.ElementIndex)
                .Select(pair => pair.Key)
                .OfType<VariableReferenceFromDocument>()
                .Where(item => item.ReferenceAction == ReferenceAction.WriteValue)
                .Select(reference => reference.Element);

        /// <summary>
        /// Assigning ArrayType here also builds a zero-filled default value for the array length.
        /// </summary>
        public ArrayVariableInfo(ArrayType arrayType, VariableType variableType = VariableType.Array)
            : base(Guid.NewGuid())
        {
            ArrayType = arrayType;
            _typeVariable = variableType;
            _arrayElementsReferences = new ConcurrentDictionary<BaseReferenceToVariableDescriptor, ArrayElementVariableInfo>();
        }

        public ArrayVariableInfo(ArrayVariableSnapshot snapshot)
            :base(snapshot.VariableSnapshot)
        {
            _typeVariable = snapshot.DataType;
            _isRetain = snapshot.IsRetain;
            _name = snapshot.Name;
            
            // The setter runs before the stored default is converted to the snapshot's type, so
            // the restored values are first resized to the array length.
            ArrayType = snapshot.ArrayType;
            _defaultValue.ConvertToNewType(_typeVariable, ArrayType.ElementType);
            _arrayElementsReferences = new ConcurrentDictionary<BaseReferenceToVariableDescriptor, ArrayElementVariableInfo>();
        }

        /// <summary>
        /// Captures the name, retain flag, data type and array type so that the snapshot
        /// constructor can rebuild an equivalent descriptor.
        /// </summary>
        public ArrayVariableSnapshot CreateSnapshot() => new ArrayVariableSnapshot(CreateVariableSnapshot(), _name, _isRetain, _typeVariable, ArrayType);

        /// <summary>
        /// Replaces one slot of the default array in place and does not check the index against the
        /// array length.
        /// </summary>
        public void UpdateDefaultValueByIndex(object value,int index)
        {
            (_defaultValue.Value as object[])![index] = value;
        }

        public void AddElementReference(BaseReferenceToVariableDescriptor reference, ArrayElementVariableInfo arrayElement)
        {
            if (reference is null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            // Adding a reference that is already present leaves its first element mapping
            // unchanged.
            _arrayElementsReferences.TryAdd(reference, arrayElement);
        }

        public void RemoveElementReference(BaseReferenceToVariableDescriptor reference)
        {
            _arrayElementsReferences.TryRemove(reference, out _);
        }

        /// <summary>
        /// With no predicate, every element reference is cleared. Otherwise only the keys that
        /// match the predicate are removed.
        /// </summary>
        public void RemoveElementReferencesByCondition(Guid variableUniqueId, Predicate<BaseReferenceToVariableDescriptor>? predicate = null)
        {
            if (predicate is null)
            {
                _arrayElementsReferences.Clear();
                return;
            }

            // Collects the matching keys into a list first, then removes them, so the dictionary
            // is not changed while it is being enumerated.
            var elementsToRemove = _arrayElementsReferences.Keys.Where(item=> predicate(item)).ToList();

            foreach (var element in elementsToRemove)
            {
                _arrayElementsReferences.TryRemove(element, out _);
            }
        }

        /// <summary>
        /// Several references can point to the same element descriptor, so duplicate descriptors
        /// are removed.
        /// </summary>
        public IEnumerable<BaseVariableInfo> GetElementsWithReferences()
        {
            return _arrayElementsReferences.Values.Distinct();
        }

        /// <summary>
        /// A virtual array gets no device variable. This needs all four conditions: it is not
        /// retained, every reference is internal, no ForReadByIndex element reads it, and its
        /// element type is concrete.
        /// </summary>
        public override bool IsVirtual =>
            (!_isRetain) && AreAllReferencesInternal() && HasNoReadingArrayElements() &&
            ArrayType.ElementType != VariableType.Any;

        private bool AreAllReferencesInternal() => GetReferences()
            .Union(_arrayElementsReferences.Keys)
            .All(item=>item.IsInternal());

        private bool HasNoReadingArrayElements() => GetElementsReferences().OfType<VariableReferenceFromDocument>()
            .All(reference => reference.Element.TypeFB != FB.ForReadByIndex);

        public override VariableMetaType MetaType => VariableMetaType.Ram;

        public override bool IsRetain
        {
            get => _isRetain;
            set => _isRetain = value;
        }

        /// <summary>
        /// A variable counts as used if any single element is referenced, even when the array
        /// itself is never referenced.
        /// </summary>
        public override bool IsUsedInProject => base.IsUsedInProject || _arrayElementsReferences.Any();

        /// <summary>
        /// The clone gets a new Guid and a copy of the default value. Element references are not
        /// copied, and the variable type falls back to the constructor default of Array.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId()
        {
            return new ArrayVariableInfo(ArrayType)
            {
                NameVariable = NameVariable, 
                Comment = Comment,
                IsRetain = IsRetain,
                DefaultValue = (ValuePropertyEx)DefaultValue.Clone(),
                _ownerUniqueId = _ownerUniqueId
            };
        }

        public override BaseVariable? GetRealVariable(ProgramCode program)
        {
            // An index that is not -1 means a variable was already created for this program, so
            // that variable is reused.
            if (_indexVariable != -1)
            {
                return program.GetVariable(_indexVariable);
            }
            // A retained array is always materialized, and this check comes before the virtual
            // test.
            if (_isRetain)
            {
                return CreateVariable(program,StorageType.VarRetain);
            }

            if (IsVirtual)
            {
                return null;
            }

            return CreateVariable(program,StorageType.Var);
        }

        /// <summary>
        /// Stores the new index first, so later calls take the cached path in GetRealVariable.
        /// </summary>
        private BaseVariable CreateVariable(ProgramCode program, StorageType storageType)
        {
             _indexVariable = program.GetNextIndexVariable();

            // Groups the element references by the UniqueId of their element descriptor. This
            // gives the program a list of references for each element, along with the array's own
            // references.
            var variableReferencesData = new ArrayVariableReferencesData(ArrayType,GetReferences().ToArray(),
                _arrayElementsReferences.Select(pair => (pair.Key, pair.Value.UniqueId))
                    .GroupBy(group => group.UniqueId,
                    pair=>pair.Key).ToDictionary(group=>group.Key,
                    group=>(IReadOnlyList<BaseReferenceToVariableDescriptor>)(group.ToList().AsReadOnly())))
                ;

            var variable = program.CreateArrayVariableByReferences(_indexVariable, ArrayType, _defaultValue.Value, variableReferencesData, storageType);

            return variable;
        }

        protected override void SetNameVariable(string name)
        {
            _name = name;
        }

        protected override string GetNameVariable() => _name;

        protected override VariableType GetVariableType() => _typeVariable;

        public int GetVariableIndex()
        {
            return _indexVariable;
        }

        /// <summary>
        /// The variable type is fixed by a constructor or snapshot, so changing it is rejected.
        /// </summary>
        protected override void SetVariableType(VariableType variableType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True if the whole array has a writer or if any single element is written.
        /// </summary>
        internal override bool HasWritingElement => WritingElement != null || WritingArrayElements.Any();

        /// <summary>
        /// A reference that belongs to an element is handed to that element's descriptor, and the
        /// array's own reference list is left as it is.
        /// </summary>
        public override void RemoveVariableReference(BaseReferenceToVariableDescriptor reference)
        {
            if (_arrayElementsReferences.TryGetValue(reference, out var variableDescriptor))
            {
                variableDescriptor.RemoveVariableReference(reference);
                return;
            }
            base.RemoveVariableReference(reference);
        }

        public override PortDataType AcceptablePortType => new ArrayPortDataType(ArrayType);

        public IEnumerable<BaseReferenceToVariableDescriptor> GetElementsReferences() => _arrayElementsReferences.Keys;

        string IVariableStyleName.GetVariableStyle() => "WHITE";

        public override string ToString() => string.Format(Properties.Resources.VariableNameTemplate, _name);
    }
}
