/*
 * Base class for variables tied to a hardware output number that is fixed at construction. These
 * variables are never virtual and never retained; the IsRetain setter is ignored. Cloning is not
 * supported. The name and type are stored as they are given, and subclasses supply the global
 * index that locates the output.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public abstract class BaseOutputVariableInfo : BaseVariableInfo
    {
        private readonly int _outputIndex;
        private string _nameVariable;
        private VariableType _typeVariable;

        internal BaseOutputVariableInfo(int outputIndex) : base(Guid.NewGuid()) => _outputIndex = outputIndex;

        public override bool IsVirtual => false;

        /// <summary>
        /// Writes to IsRetain are ignored, so output variables always read as not retained.
        /// </summary>
        public override bool IsRetain { get => false; set { } }

        public abstract GlobalVariableIndex GetGlobalVariableIndex();

        public int OutputNumber => _outputIndex;

        /// <summary>
        /// Each instance is bound to one output number, so cloning with a new id throws.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId() => throw new NotSupportedException();

        protected override VariableType GetVariableType() => _typeVariable;

        protected override void SetVariableType(VariableType variableType) => _typeVariable = variableType;

        protected override void SetNameVariable(string value) => _nameVariable = value;

        protected override string GetNameVariable() => _nameVariable;
    }
}
