using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Устройство в сети интерфейса RS-485 с его переменными. Устройство, сохраненное как шаблон,
    /// записывается в поток двоичным форматом и читается из него обратно.
    /// </summary>
    [Serializable]
    public abstract class BaseRs485DeviceModel : IModelInfo, IModbusDevice, IModbusDeviceInfo, IRs485DeviceInfo
    {
        private readonly List<Rs485VariableModel> _variables;

        [NonSerialized]
        private INodeContainerFactory _nodeContainerFactory;

        [NonSerialized]
        private BaseInterfaceRs485Model _interfaceModel;

        [NonSerialized]
        private bool _isModified;

        protected BaseRs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
        {
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot));

            _nodeContainerFactory = nodeContainerFactory ?? throw new ArgumentNullException(nameof(nodeContainerFactory));
            UniqueId = snapshot.UniqueId;
            Name = snapshot.Name;
            Address = snapshot.Address;
            Mode = snapshot.Mode;
            Comment = snapshot.Comment;
            IsElderRegForward = snapshot.IsElderRegForward;
            IsElderByteForward = snapshot.IsElderByteForward;
            _variables = snapshot.Variables.ToList();
            _variables.ForEach(item => item.SetDevice(this));
        }

        public Guid UniqueId { get; }

        public string Name { get; set; }

        /// <summary>
        /// Modbus address of the device on the network.
        /// </summary>
        public uint Address { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Whether the register holding the high word of a 32-bit value comes first.
        /// </summary>
        public bool IsElderRegForward { get; set; }

        public bool IsElderByteForward { get; set; }

        /// <summary>
        /// Whether the relay polls the device or the device polls the relay.
        /// </summary>
        public Rs485Mode Mode { get; }

        /// <summary>
        /// Description of the device as a template: its name, comment and variables.
        /// </summary>
        public DeviceMetaData MetaData
        {
            get
            {
                var metaData = new DeviceMetaData
                {
                    Name = Name,
                    UniqueId = UniqueId,
                    Description = Comment
                };
                metaData.Variables.AddRange(_variables.Select(item =>
                    new DeviceMetaDataVariable(item.Name, item.Type, item.Register, item.Comment)));
                return metaData;
            }
        }

        /// <summary>
        /// Version of the saved form, told apart when a project is loaded.
        /// </summary>
        protected abstract uint Version { get; }

        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        public IModelInfo ParentModelInfo => _interfaceModel;

        public static BaseRs485DeviceModel DeserializeFromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            return (BaseRs485DeviceModel)new BinaryFormatter().Deserialize(stream);
        }

        public void SerializeAsTemplate(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            new BinaryFormatter().Serialize(stream, this);
        }

        public Rs485DeviceSnapshot CreateSnapshot()
        {
            return new Rs485DeviceSnapshot(UniqueId, Version, Name, Mode, Address, Comment, IsElderRegForward,
                IsElderByteForward, _variables);
        }

        /// <summary>
        /// Like <see cref="CreateSnapshot"/>, but with copies of the variables that link to no
        /// project variables, since a template holds no project.
        /// </summary>
        public Rs485DeviceSnapshot CreateDeviceTemplateSnapshot()
        {
            return new Rs485DeviceSnapshot(UniqueId, Version, Name, Mode, Address, Comment, IsElderRegForward,
                IsElderByteForward,
                _variables.Select(item => Rs485VariableModel.FromSnapshot(item.CreateTemplateSnapshot(), Mode)));
        }

        public IEnumerable<IModbusDeviceVariable> GetDeviceVariables() => _variables;

        public IEnumerable<IModbusVariableInfo> GetModbusVariables() => _variables;

        /// <summary>
        /// A new variable of the given type, not yet added to the device; its id is empty until the
        /// project variable that it becomes gives it one.
        /// </summary>
        public IRs485VariableInfo CreateVariableModel(VariableType variableType)
            => new Rs485VariableModel(Guid.Empty, this, variableType);

        public void AddVariableModel(IModbusDeviceVariable variableModel)
        {
            if (!(variableModel is Rs485VariableModel model) || _variables.Any(item => item.UniqueId == model.UniqueId))
                throw new InvalidOperationException();

            model.SetDevice(this);
            _variables.Add(model);
            IsModified = true;
        }

        public void RemoveVariableModel(IModbusDeviceVariable variableModel)
        {
            if (!(variableModel is Rs485VariableModel model))
                throw new InvalidOperationException();

            if (_variables.Remove(model))
                IsModified = true;
        }

        public int GetSlotNumber() => _interfaceModel?.SlotNumber ?? 0;

        public InterfaceType GetInterfaceType() => InterfaceType.Rs485;

        public IModbusProtocolInterfaceInfo GetInterfaceModel() => _interfaceModel;

        /// <summary>
        /// The variables of each device make a group of their own.
        /// </summary>
        public string GetGroupName() => UniqueId.ToString();

        /// <summary>
        /// A device read back from a template has no factory of its own and gets a new one.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host)
            => (_nodeContainerFactory ??= new Rs485DevicePresenterFactory()).CreateNodeContainer(this, host);

        /// <summary>
        /// The devices reach the relay with the program, not as parameters.
        /// </summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
            => Enumerable.Empty<IParameter>();

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        internal void SetInterface(BaseInterfaceRs485Model interfaceModel)
        {
            _interfaceModel = interfaceModel;
        }
    }
}
