/*
 * Base class for variables tied to a hardware input number that is fixed at construction. These
 * variables are never virtual and never retained; the IsRetain setter is ignored. Cloning is not
 * supported. The name and type are stored as they are given, and subclasses supply the global
 * index that locates the input.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public abstract class BaseInputVariableInfo : BaseVariableInfo
    {
        private readonly int _indexInput;
        private string _nameVariable;
        private VariableType _variableType;

        internal BaseInputVariableInfo(int indexInput) : base(Guid.NewGuid()) => _indexInput = indexInput;

        public override bool IsVirtual => false;

        /// <summary>
        /// Writes to IsRetain are ignored, so input variables always read as not retained.
        /// </summary>
        public override bool IsRetain { get => false; set { } }

        public abstract GlobalVariableIndex GetGlobalVariableIndex();

        public int InputNumber => _indexInput;

        /// <summary>
        /// Each instance is bound to one input number, so cloning with a new id throws.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId() => throw new NotSupportedException();

        protected override VariableType GetVariableType() => _variableType;

        protected override void SetVariableType(VariableType variableType) => _variableType = variableType;

        protected override void SetNameVariable(string value) => _nameVariable = value;

        protected override string GetNameVariable() => _nameVariable;
    }
}
