/*
 * Describes one element of a macro array, addressed by a list of indexes into its parent. The
 * name, element index and real variable are all derived from the parent. After UnboundFromParent
 * these fall back to default values: Guid.Empty, -1, null, and a name made of the indexes only.
 * The element is always virtual, never retained, and cannot be cloned.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    internal sealed class MacroArrayElementVariableInfo : BaseVariableInfo,
        IArrayElementVariableInfo
    {
        public MacroArrayElementVariableInfo(MacroArrayVariableInfo parent, IReadOnlyList<int> elementIndexes) : base(Guid.NewGuid())
        {
            ElementIndexes = elementIndexes;
            _parent = parent;
        }

        public IReadOnlyList<int> ElementIndexes { get; }

        public Guid ParentUniqueId => _parent?.UniqueId ?? Guid.Empty;

        /// <summary>
        /// The flat position is computed by the parent's array type from the index list. It is -1
        /// when the element has no parent.
        /// </summary>
        public int ElementIndex => _parent?.ArrayType.GetRationedElementIndex(ElementIndexes) ?? -1;

        public BaseVariable? GetParentRealVariable(ProgramCode program) => _parent?.GetRealVariable(program);

        public IEnumerable<BaseReferenceToVariableDescriptor> GetParentReferences() => _parent.GetReferences();

        public override bool IsVirtual => true;

        public override bool IsRetain { get=>false; set { } }

        private VariableType _typeVariable;

        private MacroArrayVariableInfo? _parent;

        protected override VariableType GetVariableType() => _typeVariable;

        protected override void SetVariableType(VariableType variableType) => _typeVariable = variableType;

        /// <summary>
        /// For example, a parent named A with indexes [1,2] gives the name A[1][2]. Aggregate
        /// without a seed throws on an empty index list.
        /// </summary>
        protected override string GetNameVariable()
        {
            var indexes = ElementIndexes.Select(index => $"[{index}]")
                .Aggregate((index1, index2) => index1 + index2);

            return _parent?.NameVariable + indexes;
        }

        /// <summary>
        /// The name is derived from the parent and indexes, so assigned names are discarded.
        /// </summary>
        protected override void SetNameVariable(string name) { }

        /// <summary>
        /// Returns the matching slot of the parent's device array. It returns null when there is no
        /// parent or the parent does not produce a DeviceArrayVariable, and it throws if that slot
        /// is empty.
        /// </summary>
        public override BaseVariable? GetRealVariable(ProgramCode program) =>
            _parent?.GetRealVariable(program) is DeviceArrayVariable arrayVariable
                ? arrayVariable.Elements[ElementIndex] ?? throw new InvalidOperationException()
                : null;

        public override BaseVariableInfo CloneWithNewId() => throw new NotSupportedException();

        public void UnboundFromParent()
        {
            _parent = null;
        }
    }
}
