using System;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Domain;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Variable of the relay that a master of the network reads and writes by its register; name,
    /// type and comment live in the variable model.
    /// </summary>
    [Serializable]
    public sealed class NetworkVariableInfo : BaseVariableInfo, INetworkVariableInfo, IVariableStyleName
    {
        private readonly IModbusDeviceVariable _variableModel;

        private bool _isRetain;

        public NetworkVariableInfo(IModbusDeviceVariable variableModel, Guid ownerDocumentUniqueId) : base(Guid.NewGuid())
        {
            _variableModel = variableModel;
            _ownerUniqueId = ownerDocumentUniqueId;

            _defaultValue.ConvertToNewType(variableModel.Type);
        }

        internal NetworkVariableInfo(NetworkVariableSnapshot snapshot) : base(snapshot.VariableSnapshot)
        {
            _isRetain = snapshot.IsRetain;

            // The model is resolved later by the discovered-reference event; a placeholder stands
            // until then.
            if (snapshot.VariableModelUId != default(Guid))
            {
                _variableModel = NotResolvedRs485VariableInfo.Instance;

                DomainEvents.Raise(new ReferenceToModbusVariableDiscoveredEvent(snapshot.VariableModelUId, typeof(NetworkVariableInfo).GetFieldHandle(nameof(_variableModel)), this));
            }

            _defaultValue.ConvertToNewType(snapshot.DataType);
        }

        public IModbusDeviceVariable VariableModel => _variableModel;

        /// <summary>
        /// The group of the device the variable stands in; empty while the device is not known.
        /// </summary>
        public string GroupName => _variableModel.DeviceModelInfo?.GetGroupName() ?? string.Empty;

        /// <summary>
        /// The register of the variable in the map of the relay.
        /// </summary>
        public uint AddressRegister => _variableModel.Register;

        /// <summary>
        /// The bit of the register that holds a boolean variable.
        /// </summary>
        public uint AddressBit => _variableModel.Bit;

        public override bool IsRetain
        {
            get => _isRetain;
            set => _isRetain = value;
        }

        public override bool IsVirtual => false;

        public override VariableMetaType MetaType => VariableMetaType.Network;

        public override string Comment
        {
            get => _variableModel.Comment;
            set
            {
                if (string.Equals(_variableModel.Comment, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _variableModel.Comment = value;
                OnCommentChanged();
            }
        }

        public NetworkVariableValuePointer GetValuePointer() =>
            new NetworkVariableValuePointer((int)_variableModel.Register, (int)_variableModel.Bit, _variableModel.GetRegisterCount());

        public NetworkVariableSnapshot CreateSnapshot() =>
            new NetworkVariableSnapshot(CreateVariableSnapshot(), _variableModel.VariableId, _variableModel.Type, _isRetain);

        public override BaseVariableInfo CloneWithNewId()
        {
            var result = new NetworkVariableInfo(_variableModel.Clone(), _ownerUniqueId)
            {
                IsRetain = _isRetain,
                DefaultValue = (ValuePropertyEx)_defaultValue.Clone()
            };

            result.VariableModel.VariableId = result.UniqueId;

            return result;
        }

        /// <summary>
        /// The variable of the program is made once and found by its index afterwards; a retained
        /// variable keeps its value after power-off.
        /// </summary>
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            if (_indexVariable != -1)
            {
                return program.GetVariable(_indexVariable);
            }

            _indexVariable = program.GetNextIndexVariable();

            var variable = program.CreateVariable(_indexVariable, _variableModel.GetRealVariableType(), _isRetain ? StorageType.Retain : StorageType.Network);

            variable.Template.Name = _variableModel.Name;

            return variable;
        }

        public string GetVariableStyle() => "WHITE";

        protected override VariableType GetVariableType() => _variableModel.Type;

        protected override void SetVariableType(VariableType variableType) => _variableModel.Type = variableType;

        protected override string GetNameVariable() => _variableModel.Name;

        protected override void SetNameVariable(string value) => _variableModel.Name = value;

        public override string ToString() => string.Format(Resources.String549, _variableModel.Name, _variableModel.Register);
    }
}
