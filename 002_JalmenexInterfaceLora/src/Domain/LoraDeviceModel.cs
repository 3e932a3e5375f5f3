/*
 * Models one Lora device for Modbus-style polling: its address, its polling time, timeout and
 * attempt count, the list of variables it owns, and an optional connection-status variable. A
 * device is either created fresh or rebuilt from a snapshot, and CreateSnapshot turns the same
 * state back into a snapshot. GetDeviceParameters turns the settings into parameters and caches
 * the editable ones. UpdateByParameters later reads those cached parameters back into the
 * properties and collects a text error for each value that fails. Most fixed protocol answers are
 * constants: slave mode, the Madm protocol, no group requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Annotations;
using Jalmenex.General.Interfaces;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;
using RDeviceSnapshot = Jalmenex.InterfaceLora.Domain.Snapshots.LoraDeviceSnapshot;
using RVariableSnapshot = Jalmenex.InterfaceLora.Domain.Snapshots.LoraVariableSnapshot;

namespace Jalmenex.InterfaceLora.Domain
{
	
	internal class LoraDeviceModel : 
		IModelInfo, 
		IModbusDeviceInfo, 
		IModbusDevice, 
		IVariableDescriptorContainer
	{
		/// <summary>
		/// Builds a new device with a fresh UniqueId and no variables. Polling time, timeout and
		/// attempts keep their field defaults of 100, 100 and 2.
		/// </summary>
		public LoraDeviceModel(
			IModelInfo parentModel,
			INodeContainerFactory nodeContainerFactory,
			RegisterAddressRange registerAddressRange,
			uint deviceAddress)
		{
			ParentModelInfo = parentModel;
			_nodeContainerFactory = nodeContainerFactory;
			_variables = new List<LoraVariableModel>();
			_cachedParameters = new Dictionary<string, IParameter>();
			RegisterAddressRange = registerAddressRange;
			UniqueId = Guid.NewGuid();
			Address = deviceAddress;
		}

		/// <summary>
		/// Rebuilds a device from a snapshot; each variable snapshot becomes a LoraVariableModel
		/// whose device is this instance.
		/// </summary>
		public LoraDeviceModel(
			RDeviceSnapshot snapshot,
			IModelInfo parentModel,
			INodeContainerFactory nodeContainerFactory,
			RegisterAddressRange registerAddressRange)
		{
			UniqueId = snapshot.UniqueId;
			ParentModelInfo = parentModel;
			RegisterAddressRange = registerAddressRange;
			Address = snapshot.Address;
			_nodeContainerFactory = nodeContainerFactory;
			_cachedParameters = new Dictionary<string, IParameter>();
			_variables = snapshot.Variables
				.Select(item => new LoraVariableModel(item, this))
				.ToList();
			_pollingTime = snapshot.PollingTime;
			_timeout = snapshot.Timeout;
			_attempts = snapshot.Attempts;
			// An empty id means the device was saved without a status variable, so _statusVariable
			// stays null and no event is raised.
			if (snapshot.StatusVariableId == Guid.Empty)
			{
				return;
			}

			// Until something replaces it, the placeholder throws on every member, so
			// StatusVariable, CreateSnapshot and GetVariableDescriptors must not read it before
			// then. The event carries the saved id, this device and the runtime handle of the
			// _statusVariable field; if reflection cannot find that field, a default handle is
			// passed instead.
			_statusVariable = new NotResolvedVariableDescriptor();
			DomainEvents.RaiseWithDeferredCreation(() => new ReferenceToVariableDiscoveredEvent(
				snapshot.StatusVariableId, this, typeof(LoraDeviceModel)
					.GetField("_statusVariable", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default,
				new VariableReferenceFromDevice(this, nameof(StatusVariable), Resources.ConnectionStatus)));
		}

		/// <summary>
		/// The status variable's id is written under the snapshot's startDataTransmissionVariableId
		/// argument, with Guid.Empty when there is none.
		/// </summary>
		public RDeviceSnapshot CreateSnapshot()
		{
			return new RDeviceSnapshot(
				uniqueId: UniqueId,
				pollingTime: _pollingTime,
				timeout: _timeout,
				attempts: _attempts,
				address: Address,
				variables: _variables.Select(item => item.CreateSnapshot()).ToArray(),
				startDataTransmissionVariableId: _statusVariable?.UniqueId ?? Guid.Empty);
		}

		internal uint PollingTime
		{
			get => _pollingTime;
			// Like the setters of Timeout and Attempts, this sets IsModified only when the value
			// really changes; nothing in this class clears it again.
			set
			{
				if (_pollingTime == value)
				{
					return;
				}

				_pollingTime = value;
				IsModified = true;
			}
		}

		internal uint Timeout
		{
			get => _timeout;
			set
			{
				if (_timeout == value)
				{
					return;
				}

				_timeout = value;
				IsModified = true;
			}
		}

		internal uint Attempts
		{
			get => _attempts;
			set
			{
				if (_attempts == value)
				{
					return;
				}

				_attempts = value;
				IsModified = true;
			}
		}

		internal IList<LoraVariableModel> Variables => this._variables;

		internal RegisterAddressRange RegisterAddressRange { get; }

		internal IVariableDescriptor StatusVariable
		{
			// Returns null both when no descriptor is set and when the descriptor reports IsEmpty.
			get
			{
				if (_statusVariable != null && !_statusVariable.IsEmpty)
				{
					return this._statusVariable;
				}

				return null;
			}
			set
			{
				// The reference comparison makes assigning the same descriptor again a no-op, so
				// its back-reference is not removed and added a second time.
				if (ReferenceEquals(_statusVariable, value))
				{
					return;
				}

				// The old descriptor drops the reference this device registered under the
				// StatusVariable name before the new descriptor gets a fresh one. Assigning null
				// therefore only unlinks.
				_statusVariable?.RemoveVariableReferenceByPropertyName(this, nameof(StatusVariable));
				_statusVariable = value;
				if (value != null)
				{
					_statusVariable?.AddVariableReference(new VariableReferenceFromDevice(
						this, nameof(StatusVariable), Resources.ConnectionStatus));
				}
			}
		}

		public bool IsModified { get; set; }

		public IModelInfo ParentModelInfo { get; }
		
		public INodeContainer CreateNodeContainer(IModuleHost host)
		{
			return _nodeContainerFactory.CreateNodeContainer(this, host);
		}

		public IList<IModelInfo> GetModelChildren()
		{
			// A device has no child models of its own; its variables are exposed through
			// GetDeviceVariables instead.
			return new IModelInfo[0];
		}

		/// <summary>
		/// This is an iterator, so nothing runs (including the cache clear) until a caller starts
		/// enumerating. Only parameters that have been enumerated end up in _cachedParameters.
		/// </summary>
		public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
		{
			_cachedParameters.Clear();
			var slotNumber = GetSlotNumber();
			// The device's position among its parent's children becomes the parameter index; -1
			// means the parent does not list this device.
			var index = this.ParentModelInfo.GetModelChildren().IndexOf(this);
			if (index < 0)
			{
				throw new ArgumentException(Resources.DeviceModelNotFound);
			}

			// Each slot spans 16 device indices. For example, the third device (index 2) in slot 1
			// gets 2 + 16 × 1 = 18.
			index += 16 * slotNumber;
			// The address parameter is not cached, so UpdateByParameters never writes an address
			// back; Address is read-only after construction anyway.
			var addressParameter = parameterFactory.Create("d.Adr", typeof(byte), index);
			addressParameter.Value = ((byte) Address)
				.ToString(CultureInfo.InvariantCulture);
			yield return addressParameter;
			var attemptsParameter = parameterFactory.Create("d.rPt", typeof(byte), index, Resources.TryCountDescription);
			attemptsParameter.Value = ((byte) Attempts)
				.ToString(CultureInfo.InvariantCulture);
			// Dictionary.Add would throw on a duplicate key; the Clear at the start of enumeration
			// keeps each key unique within one pass.
			_cachedParameters.Add("d.rPt", attemptsParameter);
			yield return attemptsParameter;
			var pollingTimeParameter = parameterFactory.Create("d.Prd", typeof(ushort), index, Resources.PollingTimeDescription);
			pollingTimeParameter.Value = ((ushort) PollingTime)
				.ToString(CultureInfo.InvariantCulture);
			_cachedParameters.Add("d.Prd", pollingTimeParameter);
			yield return pollingTimeParameter;
			var timeoutParameter = parameterFactory.Create("d.ti", typeof(ushort), index, Resources.TimeoutDescription);
			timeoutParameter.Value = ((ushort) Timeout)
				.ToString(CultureInfo.InvariantCulture);
			_cachedParameters.Add("d.ti", timeoutParameter);
			yield return timeoutParameter;
		}
		
		public string Name => Resources.InterfaceType;
		
		public bool IsElderRegForward => false;

		public bool IsElderByteForward => true;
		
		public bool UseGroupRequests => false;
		
		public ushort RegistersPerRequestCount => 0;

		public Rs485Protocol GetProtocol()
		{
			return Rs485Protocol.Madm;
		}

		/// <summary>
		/// GetModbusVariables and GetDeviceVariables both hand out the live _variables list, not a
		/// copy.
		/// </summary>
		public IEnumerable<IModbusVariableInfo> GetModbusVariables()
		{
			return _variables;
		}

		public IRealVariable GetStatusRealVariable(ISeries200BuilderFacade builderFacade)
		{
			if (_statusVariable == null || _statusVariable.IsEmpty)
			{
				return null;
			}

			return builderFacade.GetVariable(_statusVariable.UniqueId);
		}

		public IRealVariable GetEnablePollingRealVariable(ISeries200BuilderFacade builderFacade)
		{
			return null;
		}

		public IModbusProtocolInterfaceInfo GetInterfaceModel()
		{
			return this.ParentModelInfo as IModbusProtocolInterfaceInfo;
		}

		public Guid UniqueId { get; }

		public Rs485Mode Mode => Rs485Mode.Slave;

		public uint Address { get; }

		/// <summary>
		/// Throws InvalidOperationException when the parent is not an IModbusProtocolInterfaceInfo,
		/// so GetDeviceParameters fails in that case too.
		/// </summary>
		public int GetSlotNumber()
		{
			return (this.ParentModelInfo as IModbusProtocolInterfaceInfo
			       ?? throw new InvalidOperationException()).SlotNumber;
		}

		public InterfaceType GetInterfaceType()
		{
			return InterfaceType.Lora;
		}

		public string GetGroupName()
		{
			return UniqueId.ToString();
		}

		public IEnumerable<IModbusDeviceVariable> GetDeviceVariables()
		{
			return _variables;
		}

		public void AddVariableModel(IModbusDeviceVariable variableModel)
		{
			// Variables of any other implementation are ignored without error.
			var loraVariableModel = variableModel as LoraVariableModel;
			if (loraVariableModel == null)
			{
				return;
			}

			_variables.Add(loraVariableModel);
		}

		public void RemoveVariableModel(IModbusDeviceVariable variableModel)
		{
			var loraVariableModel = variableModel as LoraVariableModel;
			if (loraVariableModel == null)
			{
				return;
			}

			_variables.Remove(loraVariableModel);
		}

		/// <summary>
		/// Yields at most one descriptor, the status variable, when it is set and not empty.
		/// </summary>
		public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			if (_statusVariable != null && !_statusVariable.IsEmpty)
			{
				yield return _statusVariable;
			}
		}

		public void SetVariableDescriptor([CanBeNull] string propertyName, IVariableDescriptor variableDescriptor)
		{
			// Only the StatusVariable property name is accepted; any other name, null included,
			// throws NotSupportedException.
			if (!string.Equals(propertyName, nameof(StatusVariable)))
			{
				throw new NotSupportedException();
			}

			this.StatusVariable = variableDescriptor;
		}
		
		/// <summary>
		/// Reads the cached Attempts, PollingTime and Timeout parameters back into the properties,
		/// so GetDeviceParameters must have been enumerated to its end first. The error string is
		/// empty when all three values parse; otherwise it holds one line for each failure.
		/// </summary>
		internal void UpdateByParameters(out string error)
		{
			var errors = new StringBuilder();
			UpdateByCachedParameter(parameters: _cachedParameters,
				parameterKey: "d.rPt",
				parameterDescription: Resources.TryCountDescription,
				updatePropertyValue: value => Attempts = value);
			UpdateByCachedParameter(
				parameters: _cachedParameters,
				parameterKey: "d.Prd",
				parameterDescription: Resources.PollingTimeDescription,
				updatePropertyValue: value => PollingTime = value);
			UpdateByCachedParameter(
				parameters: _cachedParameters,
				parameterKey: "d.ti",
				parameterDescription: Resources.TimeoutDescription,
				updatePropertyValue: value => Timeout = value);
			error = errors.ToString();
			return;
			
			void UpdateByCachedParameter(
				IReadOnlyDictionary<string, IParameter> parameters,
				string parameterKey,
				string parameterDescription, 
				Action<uint> updatePropertyValue)
			{
				// Both a missing key and a value that uint.TryParse rejects lead to an error line.
				// For example, "250" sets the property to 250, while "-1" or "" add an error. A
				// value that parses is applied even if it exceeds the byte or ushort type the
				// parameter was created with.
				if (parameters.TryGetValue(parameterKey, out var parameter) 
				    && uint.TryParse(parameter.Value, out var parsedValue))
				{
					updatePropertyValue(parsedValue);
					return;
				}
				// When the key is missing, parameter is null, so the error line carries only the
				// description and no parameter error text.
				errors.AppendLine(GetErrorString(parameterDescription, parameter));
			}
		}

		internal static string GetErrorString(string parameterName, IParameter? parameter)
		{
			// Builds one error line: the bold heading holds the resource text and the parameter
			// name, followed by the parameter's own Error text or nothing.
			return $@"<b>{Resources.ParameterReadingError} {parameterName}.</b> {parameter?.Error ?? string.Empty}";
		}
		
		private readonly INodeContainerFactory _nodeContainerFactory;
		private readonly List<LoraVariableModel> _variables;
		private readonly Dictionary<string, IParameter> _cachedParameters;
		private IVariableDescriptor? _statusVariable;
		/// <summary>
		/// These defaults apply to new devices; the snapshot constructor overwrites all three.
		/// </summary>
		private uint _pollingTime = 100;
		private uint _timeout = 100;
		private uint _attempts = 2;
	}
}
