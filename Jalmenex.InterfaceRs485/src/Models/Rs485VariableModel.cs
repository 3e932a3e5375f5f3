/*
 * Holds one variable of an RS-485 device: its data type, register address and count, bit number
 * and the read and write functions, which the Get methods return as plain numbers and bytes for
 * Modbus code. A device creates a new model through the internal constructor, and saved models
 * come back through FromSnapshot. FromSnapshot raises one deferred
 * ReferenceToVariableDiscoveredEvent for each non-empty link id, and the handler puts the project
 * variable into the matching non-serialized descriptor field by its field handle. Until that
 * happens, and after binary serialization drops the descriptors, the three Guid fields keep the
 * links. CreateSnapshot prefers a live descriptor's id over the stored Guid, while
 * CreateTemplateSnapshot writes the same data with no links at all.
 */
using System;
using System.Reflection;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Переменная устройства сети RS-485: регистры устройства и функции, которыми реле их читает
    /// и пишет.
    /// </summary>
    [Serializable]
    public sealed class Rs485VariableModel : IRs485VariableInfo, IModbusVariableInfo
    {
        private Guid _uniqueId;
        private string _name;
        private VariableType _type;
        private uint _register;
        private int _registerCount;
        private uint _bit;
        private Rs485ReadFunction _readFunction;
        private Rs485WriteFunction _writeFunction;
        private string _comment;
        /// <summary>
        /// Nullable, as in the snapshot; the snapshot constructor, Clone and both snapshot methods
        /// only copy it through, and nothing else here reads it.
        /// </summary>
        private bool? _writedVariableToChanged;
        /// <summary>
        /// Owning device. The snapshot constructor leaves it null until SetDevice or
        /// DeviceModelInfo sets it, and while it is null the snapshots write Guid.Empty as the
        /// owner.
        /// </summary>
        private BaseRs485DeviceModel _device;

        /// <summary>
        /// Project variables are not part of a device template; their ids are kept until the
        /// variables are resolved.
        /// </summary>
        [NonSerialized]
        private IVariableDescriptor _startReadingVariable;
        [NonSerialized]
        private IVariableDescriptor _startWritingVariable;
        [NonSerialized]
        private IVariableDescriptor _rwStatusVariable;
        /// <summary>
        /// Ids of the linked project variables, kept in step with the descriptors by the three
        /// internal setters. They are the only link data that is serialized, and CreateSnapshot
        /// falls back to them while a descriptor is null.
        /// </summary>
        private Guid _startReadingVariableUId;
        private Guid _startWritingVariableUId;
        private Guid _rwStatusVariableUId;

        /// <summary>
        /// The register count comes from the type. For a device that is not the master, a read
        /// function is preset: ReadCoils for BOOL and Bit, ReadHoldingRegisters for every other
        /// type. With a master or a null device the read function stays at
        /// default(Rs485ReadFunction), and the write function is always left at its default.
        /// </summary>
        internal Rs485VariableModel(Guid uniqueId, BaseRs485DeviceModel device, VariableType type)
        {
            _uniqueId = uniqueId;
            _device = device;
            _type = type;
            _name = string.Empty;
            _comment = string.Empty;
            _registerCount = GetDefaultRegisterCount(type);
            if (device != null && device.Mode != Rs485Mode.Master)
            {
                _readFunction = type == VariableType.BOOL || type == VariableType.Bit
                    ? Rs485ReadFunction.ReadCoils
                    : Rs485ReadFunction.ReadHoldingRegisters;
            }
        }

        /// <summary>
        /// Copies every snapshot field except OwnerDevice, so the model has no device yet and its
        /// descriptor fields stay null until they are resolved.
        /// </summary>
        private Rs485VariableModel(Rs485VariableSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _name = snapshot.Name;
            _type = snapshot.DataType;
            _register = snapshot.Register;
            _registerCount = snapshot.RegisterCount;
            _bit = snapshot.BitNumber;
            _readFunction = snapshot.ReadFunction;
            _writeFunction = snapshot.WriteFunction;
            _comment = snapshot.Comment;
            _writedVariableToChanged = snapshot.WritedVariableToChanged;
            _startReadingVariableUId = snapshot.StartReadingVariable;
            _startWritingVariableUId = snapshot.StartWritingVariable;
            _rwStatusVariableUId = snapshot.RwStatusVariable;
        }

        /// <summary>
        /// The relay polls every device but the master of the network, which polls the relay, so
        /// a variable of the master has no read or write function. Each linked project variable is
        /// set by the handler of <see cref="ReferenceToVariableDiscoveredEvent"/>.
        /// </summary>
        public static Rs485VariableModel FromSnapshot(Rs485VariableSnapshot snapshot, Rs485Mode deviceMode)
        {
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot));

            var model = new Rs485VariableModel(snapshot);
            // This overrides whatever functions the snapshot holds, whatever their values.
            if (deviceMode == Rs485Mode.Master)
            {
                model._readFunction = Rs485ReadFunction.NotDefined;
                model._writeFunction = Rs485WriteFunction.NotDefined;
            }

            // An empty id raises nothing. The last argument is the label that
            // VariableReferenceFromVariable.GetPath shows at the end of the path.
            model.RaiseReferenceDiscovered(snapshot.StartReadingVariable, nameof(_startReadingVariable),
                nameof(StartReadingVariable), "Запуск чтения");
            model.RaiseReferenceDiscovered(snapshot.StartWritingVariable, nameof(_startWritingVariable),
                nameof(StartWritingVariable), "Запуск записи");
            model.RaiseReferenceDiscovered(snapshot.RwStatusVariable, nameof(_rwStatusVariable),
                nameof(RwStatusVariable), "Статус обмена");
            return model;
        }

        public Guid UniqueId => _uniqueId;

        /// <summary>
        /// The variable is its own project variable, so the id is the unique id; it can be set
        /// only while it is empty.
        /// </summary>
        public Guid VariableId
        {
            get => _uniqueId;
            set
            {
                // Once an id is set it can never be replaced. Only a model that still has
                // Guid.Empty, such as a fresh Clone, can take one.
                if (_uniqueId != Guid.Empty)
                    throw new InvalidOperationException("_uniqueId != Guid.Empty");
                _uniqueId = value;
            }
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public VariableType Type
        {
            get => _type;
            set => _type = value;
        }

        public uint Register
        {
            get => _register;
            set => _register = value;
        }

        public uint Bit
        {
            get => _bit;
            set => _bit = value;
        }

        public string Comment
        {
            get => _comment;
            set => _comment = value;
        }

        public Rs485ReadFunction ReadFunction
        {
            get => _readFunction;
            set => _readFunction = value;
        }

        public Rs485WriteFunction WriteFunction
        {
            get => _writeFunction;
            set => _writeFunction = value;
        }

        public IModbusDevice DeviceModelInfo
        {
            get => _device;
            // The setter casts, so an IModbusDevice that is not a BaseRs485DeviceModel throws
            // InvalidCastException; null is accepted.
            set => _device = (BaseRs485DeviceModel)value;
        }

        /// <summary>
        /// Setting a descriptor also stores its id, and null resets the id to Guid.Empty; the two
        /// properties below work the same way. VariableReferenceFromVariable.ClearReference nulls
        /// these properties through reflection.
        /// </summary>
        internal IVariableDescriptor StartReadingVariable
        {
            get => _startReadingVariable;
            set
            {
                _startReadingVariable = value;
                _startReadingVariableUId = value?.UniqueId ?? Guid.Empty;
            }
        }

        internal IVariableDescriptor StartWritingVariable
        {
            get => _startWritingVariable;
            set
            {
                _startWritingVariable = value;
                _startWritingVariableUId = value?.UniqueId ?? Guid.Empty;
            }
        }

        internal IVariableDescriptor RwStatusVariable
        {
            get => _rwStatusVariable;
            set
            {
                _rwStatusVariable = value;
                _rwStatusVariableUId = value?.UniqueId ?? Guid.Empty;
            }
        }

        public int GetRegisterCount() => _registerCount;

        public byte GetReadFunction() => (byte)_readFunction;

        public byte GetWriteFunction() => (byte)_writeFunction;

        public uint GetRegisterNumber() => _register;

        public VariableType GetRealVariableType() => _type;

        /// <summary>
        /// The copy belongs to the same device, has an empty id until one is set and no links to
        /// project variables.
        /// </summary>
        public IModbusDeviceVariable Clone()
        {
            // The constructor presets a read function and register count from _type, but the
            // initializer then overwrites both with this model's values. The link descriptors and
            // their ids are not copied.
            return new Rs485VariableModel(Guid.Empty, _device, _type)
            {
                _name = _name,
                _register = _register,
                _registerCount = _registerCount,
                _bit = _bit,
                _readFunction = _readFunction,
                _writeFunction = _writeFunction,
                _comment = _comment,
                _writedVariableToChanged = _writedVariableToChanged
            };
        }

        public Rs485VariableSnapshot CreateSnapshot()
        {
            // For each link a resolved descriptor's id wins. While the descriptor is still null,
            // the Guid loaded from the snapshot is written back, so saving before the references
            // are resolved keeps the links.
            return new Rs485VariableSnapshot(_uniqueId, _name, _type, _register, _registerCount, _bit, _readFunction,
                _writeFunction, _startReadingVariable?.UniqueId ?? _startReadingVariableUId,
                _startWritingVariable?.UniqueId ?? _startWritingVariableUId,
                _rwStatusVariable?.UniqueId ?? _rwStatusVariableUId, _comment, _device?.UniqueId ?? Guid.Empty,
                _writedVariableToChanged);
        }

        internal Rs485VariableSnapshot CreateTemplateSnapshot()
        {
            // Differs from CreateSnapshot only in writing Guid.Empty for all three links.
            return new Rs485VariableSnapshot(_uniqueId, _name, _type, _register, _registerCount, _bit, _readFunction,
                _writeFunction, Guid.Empty, Guid.Empty, Guid.Empty, _comment, _device?.UniqueId ?? Guid.Empty,
                _writedVariableToChanged);
        }

        /// <summary>
        /// Sets the owner without the cast done by DeviceModelInfo. This is the other way a model
        /// from FromSnapshot gets its device.
        /// </summary>
        internal void SetDevice(BaseRs485DeviceModel device)
        {
            _device = device;
        }

        private void RaiseReferenceDiscovered(Guid variableUId, string fieldName, string propertyName, string displayName)
        {
            if (variableUId == Guid.Empty)
                return;

            // Creation of the event is deferred. The field is found by name among the private
            // instance fields, and nameof keeps that name in step with the field; a missing field
            // would give a default handle, which the event constructor rejects. The reference
            // object records which property and label the link belongs to.
            DomainEvents.RaiseWithDeferredCreation(() => new ReferenceToVariableDiscoveredEvent(variableUId, this,
                typeof(Rs485VariableModel).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default,
                new VariableReferenceFromVariable(this, propertyName, displayName)));
        }

        /// <summary>
        /// Int32, UInt32 and Float32 take two registers and every other type takes one; for
        /// example, a new Float32 variable starts with _registerCount 2.
        /// </summary>
        private static int GetDefaultRegisterCount(VariableType type)
        {
            switch (type)
            {
                case VariableType.Int32:
                case VariableType.UInt32:
                case VariableType.Float32:
                    return 2;
                default:
                    return 1;
            }
        }
    }
}
