/*
 * Program variable stored in relay memory; its name, retain flag and data type are held here and
 * the rest in StandardVariableInfo. It can be created new or restored from a snapshot, and it can
 * be turned back into a snapshot. GetRealVariable creates the matching variable in ProgramCode on
 * the first call and finds it by index afterwards. Changing the type also converts the default
 * value.
 */
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Variable of the program held in the memory of the relay. It takes no memory while it is not
    /// retained and only the scheme itself uses it.
    /// </summary>
    [Serializable]
    public sealed class VariableInfo : StandardVariableInfo, IVariableStyleName
    {
        private bool _isRetain;
        private string _name = string.Empty;
        private VariableType _typeVariable;

        /// <summary>
        /// New variable with a fresh id; the default value is converted to the given type at once.
        /// </summary>
        public VariableInfo(VariableType variableType) : base(Guid.NewGuid())
        {
            _typeVariable = variableType;
            _defaultValue.ConvertToNewType(variableType);
        }

        /// <summary>
        /// Restores a saved variable, keeping the id carried by the snapshot.
        /// </summary>
        public VariableInfo(StandardVariableSnapshot snapshot) : base(snapshot.VariableSnapshot)
        {
            _name = snapshot.Name;
            _isRetain = snapshot.IsRetain;
            _typeVariable = snapshot.DataType;
            _defaultValue.ConvertToNewType(_typeVariable);
        }

        public override bool IsRetain
        {
            get => _isRetain;
            set => _isRetain = value;
        }

        /// <summary>
        /// Virtual when the variable is not retained and every reference is internal. A variable
        /// with no references at all also counts as virtual, since All is true for an empty
        /// sequence.
        /// </summary>
        public override bool IsVirtual => !_isRetain && GetReferences().All(reference => reference.IsInternal());

        public override VariableMetaType MetaType => VariableMetaType.Ram;

        public StandardVariableSnapshot CreateSnapshot() =>
            new StandardVariableSnapshot(CreateVariableSnapshot(), _name, _isRetain, _typeVariable);

        public override BaseVariableInfo CloneWithNewId()
        {
            // Copies the settings and a clone of the default value under a new id; the program
            // variable index is not among the copied members.
            return new VariableInfo(_typeVariable)
            {
                NameVariable = NameVariable,
                Comment = Comment,
                IsRetain = IsRetain,
                DefaultValue = (ValuePropertyEx)DefaultValue.Clone(),
                _ownerUniqueId = _ownerUniqueId
            };
        }

        /// <summary>
        /// The variable of the program is made once and found by its index afterwards; a virtual
        /// variable has none.
        /// </summary>
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // An index other than -1 means the variable was created before, so the same one is
            // returned.
            if (_indexVariable != -1)
            {
                return program.GetVariable(_indexVariable);
            }

            if (!_isRetain && IsVirtual)
            {
                return null;
            }

            // The index is stored before creation, so later calls take the first branch; retained
            // variables get VarRetain storage, the others Var.
            _indexVariable = program.GetNextIndexVariable();

            var variable = program.CreateVariable(_indexVariable, _typeVariable, _isRetain ? StorageType.VarRetain : StorageType.Var);

            variable.Template.Name = _name;

            return variable;
        }

        string IVariableStyleName.GetVariableStyle() => "WHITE";

        protected override VariableType GetVariableType() => _typeVariable;

        protected override void SetVariableType(VariableType variableType)
        {
            _typeVariable = variableType;
            _defaultValue.ConvertToNewType(variableType);
        }

        protected override string GetNameVariable() => _name;

        protected override void SetNameVariable(string value) => _name = value;

        public override string ToString() => string.Format(Properties.Resources.VariableNameTemplate, _name);
    }
}
