/*
 * Wraps a variable description supplied by the device as a project variable: the description holds
 * the type and the name, and snapshots carry it along. GetRealVariable resolves it against the
 * generated program, either through a getter class named in the description or by name among the
 * generator's variables. Renaming is ignored, retention is always off and the variable is never
 * virtual.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Service variable of the device (clock, state of the interfaces and the like), described by
    /// the device itself; its name and type follow the description.
    /// </summary>
    [Serializable]
    public sealed class ServiceVariableInfo : BaseVariableInfo, IVariableStyleName
    {
        /// <summary>
        /// Type changes are written straight into this description, so it is the only place the
        /// variable's type is kept.
        /// </summary>
        private readonly VariableDescription _variableDescriptor;

        public ServiceVariableInfo(VariableDescription variableDescriptor, Guid ownerDocumentUniqueId) : base(Guid.NewGuid())
        {
            _variableDescriptor = variableDescriptor;
            _ownerUniqueId = ownerDocumentUniqueId;
            // The default value is converted to the described type so it matches the variable from
            // the start.
            _defaultValue.ConvertToNewType(variableDescriptor.VariableType);
        }

        public ServiceVariableInfo(ServiceVariableSnapshot snapshot) : base(snapshot.VariableSnapshot)
        {
            _variableDescriptor = VariableDescription.FromSnapshot(snapshot.DescriptionSnapshot);
            _defaultValue.ConvertToNewType(_variableDescriptor.VariableType);
        }

        public VariableDescription VariableDescriptor => _variableDescriptor;

        public override bool IsRetain
        {
            get => false;
            set { }
        }

        public override bool IsVirtual => false;

        public override VariableMetaType MetaType => VariableMetaType.Service;

        public ServiceVariableSnapshot CreateSnapshot() =>
            new ServiceVariableSnapshot(CreateVariableSnapshot(), _variableDescriptor.CreateSnapshot());

        /// <summary>
        /// The clone's description is rebuilt from a snapshot of this one, and the first
        /// constructor gives it a new id; of the other values only Comment is copied.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId() =>
            new ServiceVariableInfo(VariableDescription.FromSnapshot(_variableDescriptor.CreateSnapshot()), _ownerUniqueId)
            {
                Comment = Comment
            };

        /// <summary>
        /// The device holds the variable under its name; a described getter finds the ones that
        /// have none.
        /// </summary>
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            if (!string.IsNullOrEmpty(_variableDescriptor.VariableGetterType))
            {
                // The getter type is looked up by its name and throws when it is not found
                // (throwOnError is true); its constructor receives the described arguments and
                // this variable.
                var getter = (BaseVariableGetter)Activator.CreateInstance(
                    Type.GetType(_variableDescriptor.VariableGetterType, true),
                    _variableDescriptor.VariableGetterArguments, this);

                return getter.GetVariable(program, new ServiceContainer());
            }

            // Without a getter the match is an ordinal, case-sensitive comparison of the template
            // name with the description's Name, not its DisplayName; First throws when nothing
            // matches.
            return program.Generator.GetVariables()
                .First(item => string.Equals(item.Template.Name, _variableDescriptor.Name, StringComparison.Ordinal));
        }

        public string GetVariableStyle() => "WHITE";

        protected override VariableType GetVariableType() => _variableDescriptor.VariableType;

        protected override void SetVariableType(VariableType variableType) => _variableDescriptor.VariableType = variableType;

        /// <summary>
        /// DisplayName wins when set; when it is null the raw Name is shown instead.
        /// </summary>
        protected override string GetNameVariable() => _variableDescriptor.DisplayName ?? _variableDescriptor.Name;

        /// <summary>
        /// Renaming through the base name setter has no effect, so the name always comes from the
        /// description.
        /// </summary>
        protected override void SetNameVariable(string value)
        {
        }

        public override string ToString() => _variableDescriptor.ToString();
    }
}
