/*
 * Entity for one slave-mode Modbus variable, implementing IRs485VariableInfo and
 * IModbusDeviceVariable, that holds a name, type, register, bit, comment and owning device.
 * Setting a new Name or Type raises a domain event that carries VariableId, while the read and
 * write function properties read 0 and reject assignment. Instances are built new, rebuilt from a
 * SlaveModeVariableSnapshot, or cloned; CreateSnapshot writes them back without the bit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    [Serializable]
    internal sealed class SlaveModeVariableModel : Entity<Guid>,
                                                   IRs485VariableInfo,
                                                   IVariableDescriptorContainer,
                                                   IModbusDeviceVariable
    {
        private string _name;
        private uint _register;
        private string _comment;
        private VariableType _variableType;
        private IModbusDevice _deviceInfo;

        private Guid _variableId;

        /// <summary>
        /// The id is set once: a set while a non-default Guid is already held throws. Instances
        /// from the first constructor or from Clone start with the default id, which is also their
        /// entity identity until assigned.
        /// </summary>
        public Guid VariableId
        {
            get => _variableId;
            set
            {
                if (_variableId != default)
                {
                    throw new InvalidOperationException("_variableId != default");
                }
                _variableId = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Names that are equal under current-culture comparison return early, so a no-op
                // set raises no event.
                if (string.Equals(_name, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _name = value;
                DomainEvents.Raise(new VariableNameChangedEvent(VariableId));
            }
        }


        /// <summary>
        /// For both function properties, reading gives 0 and writing throws
        /// InvalidOperationException.
        /// </summary>
        public Rs485ReadFunction ReadFunction { get => 0; set => throw new InvalidOperationException(); }

        public Rs485WriteFunction WriteFunction { get => 0; set => throw new InvalidOperationException(); }

        public VariableType Type
        {
            get => _variableType;
            set
            {
                if (_variableType == value)
                {
                    return;
                }

                // The old type is captured before the overwrite so the event reports both values.
                var oldValue = _variableType;
                _variableType = value;
                DomainEvents.Raise(new VariableTypeChangedEvent(oldValue, _variableType, VariableId));
            }
        }

        [field: NonSerialized]
        public event EventHandler<VariableTypeChangedEventArgs> TypeChanged;

        public uint Register
        {
            get => _register;
            set => _register = value;
        }

        public uint Bit { get; set; }
        public string Comment
        {
            get => _comment;
            set => _comment = value;
        }

        public IModbusDevice DeviceModelInfo
        {
            get => _deviceInfo;
            // The setter rejects null, while the constructors assign the field directly.
            set => _deviceInfo = value ?? throw new ArgumentNullException(nameof(value));
        }

        public SlaveModeVariableModel(VariableType variableType, IRs485DeviceInfo deviceInfo)
        {
            _variableType = variableType;
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Fields are written directly, bypassing the setters, so a restore raises no name or type
        /// events and skips the set-once id check. The snapshot has no bit, so Bit starts at 0.
        /// </summary>
        public SlaveModeVariableModel(SlaveModeVariableSnapshot snapshot)
        {
            _variableId = snapshot.UniqueId;
            _name = snapshot.Name;

            _register = snapshot.Register;
            _comment = snapshot.Comment;


            _variableType = snapshot.DataType;

            // A non-default owner id raises an event carrying that id, this instance and the
            // RuntimeFieldHandle of the private _deviceInfo field, found by reflection, or a
            // default handle if the lookup fails; this constructor leaves the device unset.
            if (snapshot.OwnerDeviceId != default)
            {
                DomainEvents.Raise(new ReferenceToRs485DeviceDiscoveredEvent(snapshot.OwnerDeviceId,
                    this,
                    this.GetType().GetField(nameof(_deviceInfo),
                        System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance)?.FieldHandle ?? default
                ));
            }
        }

        /// <summary>
        /// Copies everything except the id and shares the same device reference.
        /// </summary>
        private SlaveModeVariableModel(SlaveModeVariableModel other)
        {
            _variableType = other._variableType;
            _deviceInfo = other._deviceInfo;

            _name = other._name;

            _register = other._register;
            _comment = other._comment;
            Bit = other.Bit;
        }

        public SlaveModeVariableSnapshot CreateSnapshot()
        {
            // With no device, the owner id is the default Guid, which the snapshot constructor
            // treats as having no owner.
            return
                new SlaveModeVariableSnapshot(_variableId, _name, _register, _comment, _variableType,
                    _deviceInfo?.UniqueId ?? default);
        }

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
        }

        /// <summary>
        /// Any type whose enum value lies from Bool through UInt16 inclusive takes one register,
        /// Float takes two, and other types take zero.
        /// </summary>
        public int GetRegisterCount() =>
            _variableType switch
            {
                >= VariableType.Bool and <= VariableType.UInt16 => 1,
                VariableType.Float => 2,
                _ => 0
            };

        public VariableType GetRealVariableType() => _variableType;

        public IModbusDeviceVariable Clone() => new SlaveModeVariableModel(this);

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotSupportedException();
        }

        protected override Guid GetUniqueAttribute() => VariableId;
    }
}
