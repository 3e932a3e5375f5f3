/*
 * Holds one extension module in the project: a fixed Guid, hardware name and name, a slot that can
 * change, input and output id lists, and a status variable. It is saved to and restored from
 * DeviceModuleModelSnapshot. A snapshot stores only the variable's id. FromSnapshot restores that
 * id and raises a ReferenceToVariableDiscoveredEvent, which carries the handle of the private
 * _statusVariable field and a reference that can clear it. Setting SlotNumber or StatusVariable
 * sets IsModified; nothing in this class clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;

namespace Jalmenex.DeviceModules.Models
{
    /// <summary>
    /// Модуль расширения прибора в проекте: его тип, слот, входы и выходы в схеме и переменная
    /// состояния модуля.
    /// </summary>
    [Serializable]
    public sealed class DeviceModuleModel : IDeviceModuleModelInfo, IDeviceModuleModel
    {
        private readonly Guid _uniqueId;
        private readonly string _hardwareDev;
        private readonly string _name;
        private readonly List<Guid> _inputIds = new List<Guid>();
        private readonly List<Guid> _outputIds = new List<Guid>();
        private uint _slotNumber;
        private IVariableDescriptor _statusVariable;
        /// <summary>
        /// Keeps the variable's id while _statusVariable is still null, for example right after
        /// FromSnapshot. CreateSnapshot falls back to it.
        /// </summary>
        private Guid _statusVariableUId;

        public DeviceModuleModel(string hardwareDev, string name, uint slotNumber)
            : this(Guid.NewGuid(), hardwareDev, name, slotNumber)
        {
        }

        /// <summary>
        /// Used by FromSnapshot to keep the saved Guid; the public constructor makes a new one.
        /// </summary>
        private DeviceModuleModel(Guid uniqueId, string hardwareDev, string name, uint slotNumber)
        {
            _uniqueId = uniqueId;
            _hardwareDev = hardwareDev;
            _name = name;
            _slotNumber = slotNumber;
        }

        /// <summary>
        /// Переменная состояния ставится позже: модель сообщает о ссылке на нее событием
        /// <see cref="ReferenceToVariableDiscoveredEvent"/>.
        /// </summary>
        public static DeviceModuleModel FromSnapshot(DeviceModuleModelSnapshot snapshot)
        {
            // The id is set directly, not through StatusVariable, so IsModified stays false and
            // _statusVariable stays null.
            var model = new DeviceModuleModel(snapshot.UniqueId, snapshot.HardwareDev, snapshot.Name, snapshot.SlotNumber)
            {
                _statusVariableUId = snapshot.StatusVariableUId
            };
            model._inputIds.AddRange(snapshot.InputIdentificators);
            model._outputIds.AddRange(snapshot.OutputIdentificators);
            // Guid.Empty means there is no variable. The event's constructor would throw
            // ArgumentNullException for it.
            if (snapshot.StatusVariableUId != Guid.Empty)
            {
                // nameof keeps the field name in step with the field. NonPublic and Instance are
                // needed because the field is a private instance field.
                DomainEvents.Raise(new ReferenceToVariableDiscoveredEvent(snapshot.StatusVariableUId, model,
                    typeof(DeviceModuleModel).GetField(nameof(_statusVariable), BindingFlags.Instance | BindingFlags.NonPublic).FieldHandle,
                    new VariableReferenceFromModule(model)));
            }

            return model;
        }

        public DeviceModuleModelSnapshot CreateSnapshot()
        {
            // Prefers the id of the variable that is set, then the stored id. When neither exists
            // it stores Guid.Empty. The lists are copied into new arrays.
            return new DeviceModuleModelSnapshot(_uniqueId, _hardwareDev, _slotNumber, _inputIds.ToArray(), _outputIds.ToArray(), _name,
                _statusVariable?.UniqueId ?? _statusVariableUId);
        }

        public Guid UniqueId => _uniqueId;

        public string Name => _name;

        public string HardwareDev => _hardwareDev;

        public uint SlotNumber
        {
            get => _slotNumber;
            set
            {
                _slotNumber = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// Returns the live list, so changes go straight into the model without setting IsModified.
        /// </summary>
        public List<Guid> InputIdentificators => _inputIds;

        public List<Guid> OutputIdentificators => _outputIds;

        public IVariableDescriptor StatusVariable
        {
            get => _statusVariable;
            set
            {
                _statusVariable = value;
                // Keeps the stored id in step with the variable; null resets it to Guid.Empty.
                _statusVariableUId = value?.UniqueId ?? Guid.Empty;
                IsModified = true;
            }
        }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return new DeviceModuleNodeContainer(this, host);
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            return Enumerable.Empty<IParameter>();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new IModelInfo[0];
        }

        public override string ToString()
        {
            // Shows the slot counted from 1, so slot 0 prints as "Name (1)".
            return $"{_name} ({_slotNumber + 1})";
        }
    }
}
