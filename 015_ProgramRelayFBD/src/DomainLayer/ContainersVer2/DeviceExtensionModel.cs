/*
 * Holds the state of one extension module in a slot: name, hardware dev code, slot number, input
 * and output ids, and container differences. It can be rebuilt from a
 * DeviceExtensionModelSnapshot. The DeviceDescription is neither in the snapshot nor serialized,
 * so it must be assigned again, and the I/O counts read through it. Changing the slot raises
 * DeviceExtensionSlotChangedEvent. The slot also serves as Address, and plus one as
 * ContainerModificator.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// The description is not serialized; after deserialization it is null and has to be set again
    /// through DeviceDescription.
    /// </summary>
    [Serializable]
    public sealed class DeviceExtensionModel : IDeviceModuleModelInfo, IDeviceInstance, IDeviceModuleInfo
    {
        [NonSerialized]
        private DeviceDescription _deviceExtensionDescription;
        private readonly List<Guid> _inputIds = new List<Guid>();
        private readonly List<Guid> _outputIds = new List<Guid>();
        private readonly List<IModelInfo> _containerDifferences = new List<IModelInfo>();
        private readonly Guid _uniqueId;
        private readonly string _name;
        private readonly string _hardwareDev;
        private uint _slotNumber;
        /// <summary>
        /// IsModified is not part of the snapshot, so a rebuilt model starts with it false.
        /// </summary>
        private bool _isModified;

        public DeviceExtensionModel(uint slotNumber, DeviceDescription deviceExtensionDescription)
        {
            _slotNumber = slotNumber;
            _name = deviceExtensionDescription.Name;
            _hardwareDev = deviceExtensionDescription.Dev;
            _isModified = false;
            _deviceExtensionDescription = deviceExtensionDescription;
            // A new id is drawn each time a model is built from a description; only the snapshot
            // constructor keeps an existing id.
            _uniqueId = Guid.NewGuid();
        }

        /// <summary>
        /// The description is not part of the snapshot; it is set afterwards through
        /// DeviceDescription.
        /// </summary>
        public DeviceExtensionModel(DeviceExtensionModelSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _name = snapshot.Name;
            _hardwareDev = snapshot.HardwareDev;
            _slotNumber = snapshot.SlotNumber;
            // The items are copied into this model's own lists, so later changes to the snapshot's
            // sequences do not reach the model.
            _inputIds.AddRange(snapshot.InputIdentificators);
            _outputIds.AddRange(snapshot.OutputIdentificators);
            _containerDifferences.AddRange(snapshot.ContainerDifferences);
        }

        public DeviceExtensionModelSnapshot CreateSnapshot()
        {
            return new DeviceExtensionModelSnapshot(_uniqueId, _name, _hardwareDev, _slotNumber, _inputIds, _outputIds, _containerDifferences);
        }

        public bool IsModified
        {
            get { return _isModified; }
            set { _isModified = value; }
        }

        public IModelInfo ParentModelInfo { get { return null; } }

        public string Name { get { return _name; } }

        public string HardwareDev { get { return _hardwareDev; } }

        public uint SlotNumber
        {
            get { return _slotNumber; }

            // The event is raised on every assignment, even when the value is unchanged.
            set
            {
                _slotNumber = value;
                DomainEvents.Raise(new DeviceExtensionSlotChangedEvent(this));
            }
        }

        /// <summary>
        /// Returns the live list, so callers change the model's ids directly.
        /// </summary>
        public List<Guid> InputIdentificators { get { return _inputIds; } }

        public List<Guid> OutputIdentificators { get { return _outputIds; } }

        public int DiscreteInputCount => DeviceDescription.GetDiscreteInputCount();

        public int AnalogInputCount => DeviceDescription.GetAnalogInputCount();

        public int DiscreteOutputCount => DeviceDescription.GetDiscreteOutputCount();

        public int AnalogOutputCount => DeviceDescription.GetAnalogOutputCount();

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotImplementedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new IModelInfo[0];
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            return new IParameter[0];
        }

        public object Clone()
        {
            return this;
        }

        #region IDeviceContainer

        public uint Address
        {
            get { return _slotNumber; }
        }

        public DeviceDescription DeviceDescription
        {
            get
            {
                return _deviceExtensionDescription;
            }
            set
            {
                // Can be set once, and only with a description whose Dev equals the model's. A
                // second assignment or a different Dev throws InvalidOperationException.
                if (!value.Dev.Equals(_hardwareDev) || _deviceExtensionDescription != null)
                {
                    throw new InvalidOperationException("DeviceDescription");
                }
                _deviceExtensionDescription = value;
            }
        }


        public List<IModelInfo> ContainerDifferences
        {
            get
            {
                return _containerDifferences;
            }
        }

        public uint ContainerModificator
        {
            // Slot 0 gives 1 and slot 2 gives 3.
            get { return _slotNumber + 1u; }
        }

        #endregion

        public Guid UniqueId { get { return _uniqueId; } }
    }
}
