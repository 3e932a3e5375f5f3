/*
 * Keeps a virtual array variable for a macro, whose child element descriptors and simulation
 * variable are both rebuilt from its ArrayType. Each assignment of ArrayType, including the one in
 * the constructor, first replaces the simulation array with a new one whose elements are all zero
 * converted to the element type. It then reconciles the element descriptors by index tuple: it
 * unbinds and drops those the new type no longer has, and inserts the missing ones. When the
 * element type changed, the surviving elements are retyped last. GetRealVariable and
 * GetSimulationVariable return the same simulation object. Retain is fixed at false.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFBD.Models;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    internal sealed class MacroArrayVariableInfo 
        : BaseVariableInfo, IArrayInputOutputVariableInfo, IMacroSimulationVariableInfo
    {
        private string _name;

        private ArrayType _arrayType;

        private BaseVariable _simulationVariable;

        /// <summary>
        /// Child descriptors, one per index combination of the current ArrayType, kept in the order
        /// that GetAllIndexCombinations yields them.
        /// </summary>
        private readonly List<MacroArrayElementVariableInfo> _elements;

        public MacroArrayVariableInfo(ArrayType arrayType)
            : base(Guid.NewGuid())
        {
            _elements = new List<MacroArrayElementVariableInfo>();
            ArrayType = arrayType;
        }

        public ArrayType ArrayType
        {
            get { return _arrayType; }
            set
            {
                // The type change is worked out before the field is overwritten, because the old
                // element type is lost afterwards. On the first assignment from the constructor
                // _arrayType is still null, so this is false.
                bool needUpdateElementsType = _arrayType != null && _arrayType.ElementType != value.ElementType;
                _arrayType = value;
                // The field must be assigned first, because both of these calls read the new array
                // type.
                CreateSimulationVariableByArrayType();
                PopulateElements();
                if (needUpdateElementsType)
                {
                    // PopulateElements gives the element type only to elements it creates, so
                    // surviving elements keep the old type until they are retyped here.
                    UpdateElementsType();
                }
            }
        }

        private void CreateSimulationVariableByArrayType()
        {
            VariableType elementType = ArrayType.ElementType; int length = ArrayType.GetLength();

            // One element template is made per array slot, with undefined storage. For example, a
            // length of 3 gives three templates that share elementType.
            List<VariableTemplate> children = Enumerable.Range(0, length).Select(_ => new VariableTemplate(elementType, StorageType.Undefined)).ToList();
            List<ArrayElementVariable> elementVariables = children.Select(template => new ArrayElementVariable(template)).ToList();
            VariableArrayTemplate arrayTemplate = new VariableArrayTemplate(children, elementType, StorageType.Undefined);
            _simulationVariable = new DeviceArrayVariable(arrayTemplate, elementVariables);

            // The reset value is length zeros, each converted to the element type, so a fresh
            // array starts at zero whatever its element type.
            var resetValue = Enumerable.Repeat(0, length).Cast<object>()
                .Select(item => VariableValueConverter.Instance.ConvertTo(item, elementType));
            _simulationVariable.Value = new VariableValueAsArray(resetValue);
        }

        /// <summary>
        /// This type has no element references, so the sequence is always empty.
        /// </summary>
        public IEnumerable<BaseReferenceToVariableDescriptor> GetElementsReferences() => Enumerable.Empty<BaseReferenceToVariableDescriptor>();

        public IEnumerable<IVariableDescriptor> GetElements()
        {
            return _elements;
        }

        private void PopulateElements()
        {
            // Each combination is materialised as an int array so it can be compared with
            // ElementIndexes through SequenceEqual.
            int[][] newElementIndexes = _arrayType.GetAllIndexCombinations().Select(item => item.ToArray()).ToArray();
            // The removal list is built with ToArray before the loop, because removing from
            // _elements while a lazy query enumerates it would throw.
            MacroArrayElementVariableInfo[] removeList = _elements.Where(arrayElement => !newElementIndexes.Any(indexes => indexes.SequenceEqual(arrayElement.ElementIndexes))).ToArray();
            foreach (MacroArrayElementVariableInfo macroModelElementArrayVariableDescriptor in removeList)
            {
                macroModelElementArrayVariableDescriptor.UnboundFromParent();
                _elements.Remove(macroModelElementArrayVariableDescriptor);
            }
            // Inserting at position i keeps survivors and new elements in index order. For
            // example, growing from [0],[1] to [0],[1],[2] inserts only [2] at position 2.
            // Shrinking to [0] unbinds and removes [1].
            for (int i = 0, count = newElementIndexes.Length; i < count; i++)
            {
                if (!_elements.Any(arrayElement => arrayElement.ElementIndexes.SequenceEqual(newElementIndexes[i])))
                {
                    var macroModelElementArrayVariableDescriptor = new MacroArrayElementVariableInfo(this, newElementIndexes[i])
                    {
                        TypeVariable = _arrayType.ElementType,
                    };
                    _elements.Insert(i, macroModelElementArrayVariableDescriptor);
                }
            }
        }

        private void UpdateElementsType()
        {
            var elements = _elements.Where(item => item.TypeVariable != _arrayType.ElementType).ToArray();
            foreach (MacroArrayElementVariableInfo macroModelElementArrayVariableDescriptor in elements)
            {
                macroModelElementArrayVariableDescriptor.TypeVariable = _arrayType.ElementType;
            }
        }

        public override bool IsVirtual => true;

        /// <summary>
        /// Always reports non-retain, and assignments are ignored.
        /// </summary>
        public override bool IsRetain
        {
            get { return false; }
            set { }
        }

        protected override VariableType GetVariableType()
        {
            return VariableType.ArrayOfDouble;
        }

        protected override void SetVariableType(VariableType variableType)
        {
            throw new System.NotImplementedException();
        }

        protected override string GetNameVariable()
        {
            return _name;
        }

        protected override void SetNameVariable(string value)
        {
            _name = value;
        }

        /// <summary>
        /// The program argument is ignored. The simulation variable built from ArrayType is
        /// returned.
        /// </summary>
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            return _simulationVariable;
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A new ArrayPortDataType is built on every read, so it always reflects the current
        /// ArrayType.
        /// </summary>
        public override PortDataType AcceptablePortType => new ArrayPortDataType(ArrayType);

        public BaseVariable GetSimulationVariable() => _simulationVariable;
    }
}
