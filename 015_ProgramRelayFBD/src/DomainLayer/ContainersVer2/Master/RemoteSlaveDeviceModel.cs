/*
 * Mutable entity for a remote Modbus slave device reached over RS-485 or Ethernet, owning the list
 * of variables read from or written to it. It round-trips through RemoteSlaveDeviceSnapshot: one
 * constructor rebuilds it, and CreateSnapshot captures it again. Variables are added only as
 * RemoteVariableModel instances with distinct ids. A removal raises a
 * RemoteVariableModelRemovedEvent, but an addition raises no event. New variables get their
 * default read function from the shared NetworkVariableFunctionManager. Several interface members
 * throw NotSupportedException or return empty results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	[Serializable]
	public sealed class RemoteSlaveDeviceModel: Entity<Guid>, IRs485DeviceInfo
	{
		/// <summary>
		/// This list holds the device's variables; CreateSnapshot serializes them and
		/// GetDeviceVariables exposes them.
		/// </summary>
		private readonly List<RemoteVariableModel> _variableModels;
		/// <summary>
		/// The manager is excluded from serialization, so after deserialization it is null until
		/// the property setter assigns it.
		/// </summary>
		[NonSerialized]
		private NetworkVariableFunctionManager _variableFunctionManager;

		public Guid UniqueId { get; }

		public string Name { get; set; }

		public string InterfaceName { get; set; }

		public InterfaceType InterfaceType { get; set; }

		/// <summary>
		/// The device is always modelled as a slave.
		/// </summary>
		public Rs485Mode Mode { get; } = Rs485Mode.Slave;

		public uint Address { get; set; }

		public string Comment { get; set; }
				
		public int AttemptCount { get; set; }		

		public ModbusProtocol Protocol { get; set; }

		public System.Net.IPAddress IpAddress { get; set; }

		public uint Port { get; set; }

		public Guid StatusVariableUId { get; set; }

		public Guid PollVariableUId { get; set; }

		public bool IsElderRegForward { get; set; }

		public bool IsElderByteForward { get; set; }

		public int ResponseTimeout { get; set; }

		public bool UseGroupRequests { get; set; }

		public ushort RegistersPerRequestCount { get; set; }

		public DeviceTemplateMetaData MetaData { get; set; }

		public string VariableNamesPrefix { get; set; }

		public string VariableNamesPostfix { get; set; }

        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableAdded;

        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableRemoved;

		public NetworkVariableFunctionManager NetworkVariableFunctionManager 
		{
			get
			{
				return _variableFunctionManager;
			}
			// The manager can be assigned once, only while the field is null; a second assignment
			// throws InvalidOperationException and null throws ArgumentNullException.
			set
			{
				if (_variableFunctionManager != null) 
				{
					throw new InvalidOperationException();
				}
				_variableFunctionManager = value ?? throw new ArgumentNullException(nameof(_variableFunctionManager));
			}
		}

		public RemoteSlaveDeviceModel(Guid uniqueId, NetworkVariableFunctionManager functionManager)
		{
			// Guid.Empty is rejected, since UniqueId is the entity identity; functionManager is
			// stored without a null check, and CreateVariableModel depends on it.
			if (Equals(Guid.Empty, uniqueId))
			{
				throw new ArgumentNullException(nameof(uniqueId));
			}
			_variableFunctionManager = functionManager;
			UniqueId = uniqueId;			
			_variableModels = new();			
		}

		/// <summary>
		/// Rebuilds a device from a snapshot. ParentModelInfo is not carried and stays at its
		/// default.
		/// </summary>
		public RemoteSlaveDeviceModel(RemoteSlaveDeviceSnapshot snapshot, NetworkVariableFunctionManager networkVariableFunctionManager)
		{
			UniqueId = snapshot.UniqueId;
			Name = snapshot.Name;
			InterfaceName = snapshot.InterfaceName;
			Address = snapshot.Address;
			Comment = snapshot.Comment;
			AttemptCount = snapshot.AttemptCount;
			Protocol = snapshot.Protocol;
			StatusVariableUId = snapshot.StatusVariableUId;
			PollVariableUId = snapshot.PollVariableUId;
			IsElderByteForward = snapshot.IsElderByteForward;
			IsElderRegForward = snapshot.IsElderRegForward;
			ResponseTimeout = snapshot.ResponseTimeout;
			UseGroupRequests = snapshot.UseGroupRequests;
			RegistersPerRequestCount = snapshot.RegistersPerRequestCount;
			// The restored variables get no device reference here; each RemoteVariableModel
			// snapshot constructor raises a discovery event carrying the owner id instead.
			_variableModels	= snapshot.VariableSnapshots.Select(item => new RemoteVariableModel(item)).ToList();
			IpAddress = snapshot.IpAddress;
			InterfaceType = snapshot.InterfaceType;
			Port = snapshot.Port;
			_variableFunctionManager = networkVariableFunctionManager;						
			// MetaData must not be null when CreateSnapshot runs, because it calls
			// MetaData.CreateSnapshot().
			MetaData = DeviceTemplateMetaData.FromSnapshot(snapshot.MetaData);
			VariableNamesPrefix = snapshot.VariableNamesPrefix;
			VariableNamesPostfix = snapshot.VariableNamesPostfix;
		}

		public RemoteSlaveDeviceSnapshot CreateSnapshot()
		{
			// The variable snapshots come from a lazy Select, but the snapshot constructor copies
			// them into an array at once.
			return new RemoteSlaveDeviceSnapshot(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, Protocol, StatusVariableUId, PollVariableUId, IsElderRegForward, IsElderByteForward, ResponseTimeout, UseGroupRequests, RegistersPerRequestCount, _variableModels.Select(item => item.CreateSnapshot()), IpAddress, Port, InterfaceType, MetaData.CreateSnapshot(), VariableNamesPrefix, VariableNamesPostfix);
		}

		public IEnumerable<IModbusDeviceVariable> GetDeviceVariables()
		{
			// The list itself is returned as an enumerable, not a copy.
			return _variableModels;
		}

		public int GetSlotNumber()
		{
			return 1;
		}

		public Jalmenex.ProgrammableRelay.InterfaceType GetInterfaceType()
		{
			// Maps this device's interface type to the ProgrammableRelay enum; any value other
			// than RS485 or Ethernet throws.
			var result = InterfaceType switch
			{
				InterfaceType.RS485    => Jalmenex.ProgrammableRelay.InterfaceType.Rs485,
				InterfaceType.Ethernet => Jalmenex.ProgrammableRelay.InterfaceType.Tcp,
				_                      => throw new ArgumentOutOfRangeException()
			};
			return result;
		}

		public string GetGroupName()
		{
			// The device's Guid string serves as its group name.
			return UniqueId.ToString();
		}

		public void AddVariableModel(IModbusDeviceVariable variableModel)
		{
			// Rejects anything that is not a RemoteVariableModel, and any model whose UniqueId is
			// already in the list.
			if (variableModel is not RemoteVariableModel model || _variableModels.Any(item => Equals(item.UniqueId, model.UniqueId)))
			{
				throw new InvalidOperationException();
			}
			_variableModels.Add(model);			
		}

		public void RemoveVariableModel(IModbusDeviceVariable variableModel)
		{
			if (variableModel is not RemoteVariableModel model)
			{
				throw new InvalidOperationException();
			}

			// The removal event is raised only when the model was actually in the list; it is
			// passed as a factory lambda.
			if (_variableModels.Remove(model))
            {
				DomainEvents.RaiseWithDeferredCreation(() => new RemoteVariableModelRemovedEvent(model));
            }
		}

		public int RemoveVariableModelByUniqueId(Guid variableModelUId)
		{
			// Matches are collected first, so the list is not modified while it is being
			// enumerated; the count of matches is returned, 0 when none.
			var items = _variableModels.Where(item => Equals(item.UniqueId, variableModelUId)).ToList();
			if (items.Count == 0)
			{
				return 0;
			}

			foreach (var model in items)
			{
				if (_variableModels.Remove(model))
				{
					DomainEvents.RaiseWithDeferredCreation(() => new RemoteVariableModelRemovedEvent(model));
				}
			}

			return items.Count;
		}

		public IRs485VariableInfo CreateVariableModel(VariableType variableType)
		{
			// Takes the first read function other than NotDefined that the manager offers for this
			// type; if none exists, FirstOrDefault yields the enum's default value.
			var readFunction = _variableFunctionManager.GetReadFunctions(variableType).FirstOrDefault(function => function != Rs485ReadFunction.NotDefined);
			// The new model is not added to this device; a caller must pass it to
			// AddVariableModel. Its Period starts at 100.
			var model = new RemoteVariableModel(Guid.NewGuid(), this, variableType, readFunction, Rs485WriteFunction.NotDefined)
			{
				Period = 100
			};
			return model;
		}

		/// <summary>
		/// Interface model, template serialization and node containers are not supported by this
		/// device type.
		/// </summary>
		public Jalmenex.ProgrammableRelay.Interfaces.IModbusProtocolInterfaceInfo GetInterfaceModel()
		{
			throw new NotSupportedException();
		}

		public void SerializeAsTemplate(Stream stream)
		{
			throw new NotSupportedException();
		}

		protected override Guid GetUniqueAttribute()
		{
			return UniqueId;
		}

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
        }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo { get; }

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
			throw new NotSupportedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
			// A new empty list is returned on each call.
			return new List<IModelInfo>();
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
	        yield break;
        }
    }
}
