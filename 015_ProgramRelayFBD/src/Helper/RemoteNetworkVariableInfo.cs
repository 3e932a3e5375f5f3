/*
 * Represents a variable on a remote Modbus device as a variable descriptor, delegating name, type
 * and comment to the wrapped device variable model. It is created either directly from a model or
 * restored from a snapshot. When restored, the model starts as an unresolved placeholder, and a
 * domain event carries the field handle so the real model can be assigned later. During code
 * generation it allocates one program variable on the first request and reuses that index
 * afterwards.
 */
using System;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Domain;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Collections;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;
using VariableTypeChangedEvent = Jalmenex.ProgrammableRelay.Events.VariableTypeChangedEvent;
using VariableNameChangedEvent = Jalmenex.ProgrammableRelay.Events.VariableNameChangedEvent;

namespace ProgramRelayFBD.Helper
{
    [Serializable]
    public sealed class RemoteNetworkVariableInfo : BaseVariableInfo, INetworkVariableInfo, IVariableValueRange, IVariableStyleName
    {
        private readonly IModbusDeviceVariable _variableModel;

        /// <summary>
        /// Group name of the owning device, carried unchanged into clones and snapshots.
        /// </summary>
        private string _groupName;

        public override bool IsRetain { get; set; }

        public override string Comment
        {
            get
            {
                return _variableModel.Comment;
            }
            // Assigning a comment equal under current-culture comparison does nothing and raises
            // no change notification.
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

        public string GroupName => _groupName;

        public override bool IsVirtual
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The type is read from the device model on each call, so it follows any change to the
        /// model.
        /// </summary>
        protected override VariableType GetVariableType()
        {
            return _variableModel.Type;
        }

        /// <summary>
        /// Returning null means type changes produce no event of this kind; name changes below are
        /// handled the same way.
        /// </summary>
        protected override VariableTypeChangedEvent? CreateTypeChangedEvent(VariableType newValue)
        {
            return null;
        }

        protected override void SetVariableType(VariableType variableType)
        {
            _variableModel.Type = variableType;
        }

        protected override void SetNameVariable(string value)
        {
            _variableModel.Name = value;
        }

        protected override string GetNameVariable()
        {
            return _variableModel.Name;
        }

        protected override VariableNameChangedEvent? CreateNameChangedEvent()
        {
            return null;
        }

        public override VariableMetaType MetaType => VariableMetaType.Remote;

        /// <summary>
        /// The clone copies the device model and gets a fresh UniqueId from the constructor, and
        /// the cloned model's VariableId is then set to that new id to keep the two linked.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId()
        {
            var result = new RemoteNetworkVariableInfo(_variableModel.Clone(), _groupName, _ownerUniqueId);

            result.VariableModel.VariableId = result.UniqueId;

            return result;
        }

        public IModbusDeviceVariable VariableModel => _variableModel;

        public NetworkVariableValuePointer GetValuePointer()
        {
            // Register and bit are cast to int, and the register count comes from the model.
            return new NetworkVariableValuePointer((int)_variableModel.Register, (int)_variableModel.Bit, _variableModel.GetRegisterCount());
        }

        /// <summary>
        /// Each instance made this way gets a new random UniqueId, and the default value is
        /// converted to the model's type.
        /// </summary>
        public RemoteNetworkVariableInfo(IModbusDeviceVariable variableModel, string groupName, Guid ownerDocumentUniqueId) : base(Guid.NewGuid())
        {
            _variableModel = variableModel;
            _ownerUniqueId = ownerDocumentUniqueId;
            _groupName = groupName;

            _defaultValue.ConvertToNewType(variableModel.Type);
        }

        /// <summary>
        /// When the snapshot carries a model id, the field starts as the unresolved placeholder,
        /// and the raised event passes that id, this field's handle and this instance so a handler
        /// can assign the real model.
        /// </summary>
        internal RemoteNetworkVariableInfo(RemoteVariableSnapshot snapshot) : base(snapshot.VariableSnapshot)
        {
            _groupName = snapshot.DeviceGroupName;

            if (snapshot.VariableModelUId != default(Guid))
            {
                _variableModel = NotResolvedRs485VariableInfo.Instance;

                DomainEvents.Raise(new ReferenceToModbusVariableDiscoveredEvent(snapshot.VariableModelUId, typeof(RemoteNetworkVariableInfo).GetFieldHandle(nameof(_variableModel)), this));
            }

            // The default value takes the data type stored in the snapshot, not the placeholder's
            // type.
            _defaultValue.ConvertToNewType(snapshot.DataType);
        }

        public RemoteVariableSnapshot CreateSnapshot()
        {
            // The model's VariableId, type and group name are saved beside the base snapshot;
            // restoring reapplies this saved type.
            return new RemoteVariableSnapshot(CreateVariableSnapshot(), _variableModel.VariableId, _variableModel.Type, _groupName);
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // An _indexVariable of -1 means nothing is allocated yet; after the first call, the
            // same program variable is returned.
            if (_indexVariable != -1)
            {
                return program.GetVariable(_indexVariable);
            }

            _indexVariable = program.GetNextIndexVariable();

            // The generator picks the storage used for remote inputs, and the new variable is
            // named after the device variable.
            var variable = program.CreateVariable(_indexVariable, _variableModel.GetRealVariableType(), program.Generator.DetermineInputRemoteVariableStorage());

            variable.Template.Name = _variableModel.Name;

            return variable;
        }

        /// <summary>
        /// Int16 variables report ushort.MaxValue (65535) and Float variables report
        /// float.MaxValue, converted to TResult; other types throw NotSupportedException, and
        /// Convert.ChangeType throws if TResult cannot take the value.
        /// </summary>
        public TResult GetMaximumValue<TResult>()
        {
            if (_variableModel.Type == VariableType.Int16)
            {
                return (TResult)Convert.ChangeType(ushort.MaxValue, typeof(TResult));
            }

            if (_variableModel.Type == VariableType.Float)
            {
                return (TResult)Convert.ChangeType(float.MaxValue, typeof(TResult));
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        
        public string GetVariableStyle()
        {
            return "WHITE";
        }

        public override string ToString()
        {
            // Formats the device variable's name and register through a resource string.
            return string.Format(Resources.String549, _variableModel.Name, _variableModel.Register);
        }
    }
}
