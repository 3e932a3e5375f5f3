/*
 * Holds the LoRa interface of one relay slot: its network parameters and a child list that carries
 * the device model. It converts that state to and from a persisted snapshot, storing the enums as
 * ints. GetDeviceParameters builds one host parameter per network setting and keeps each in a
 * name-keyed cache. UpdateByParameters reads those cached entries back, so it only finds values
 * once that parameter sequence has been enumerated. The modified state combines the model's own
 * flag with that of the network parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.InterfaceLora.Domain
{
	/// <summary>
	/// LoRa interface in a slot of the relay: its network parameters and the one device behind it.
	/// The host adds the device to GetModelChildren.
	/// </summary>
	public sealed class InterfaceLoraModel : IModelInfo, IModbusProtocolInterfaceInfo
	{
		/// <summary>
		/// Sets a fresh identity, an empty child list and an empty parameter cache. The snapshot
		/// constructor chains here and then overrides the identity, so both paths share this setup.
		/// </summary>
		internal InterfaceLoraModel(
			int slotNumber,
			bool canChangeNotifyOnPowerFail,
			INodeContainerFactory nodeContainerFactory,
			NetParameters networkParameters)
		{
			UniqueId = Guid.NewGuid();
			SlotNumber = slotNumber;
			CanChangeNotifyOnPowerFail = canChangeNotifyOnPowerFail;
			NetworkParameters = networkParameters;
			_nodeContainerFactory = nodeContainerFactory;
			_children = new List<IModelInfo>();
			_cachedParameters = new Dictionary<string, IParameter>();
		}

		/// <summary>
		/// Each enum field is cast straight from the snapshot's stored int, mirroring the int casts
		/// in CreateSnapshot.
		/// </summary>
		public InterfaceLoraModel(
			LoraInterfaceSnapshot snapshot,
			LoraInterfaceDescription loraInterfaceDescription,
			INodeContainerFactory loraTableFactory,
			INodeContainerFactory loraDeviceFactory)
			: this(snapshot.SlotNumber, loraInterfaceDescription.CanNotifyOnPowerLoss, loraTableFactory, new NetParameters
			{
				Region = (RegionIdentifier) snapshot.Region,
				DataRate = (DataRate) snapshot.DataRate,
				AdaptiveMode = snapshot.AdaptiveMode,
				ConfirmDataTransfer = snapshot.ConfirmDataTransfer,
				NotifyOnPowerFail = snapshot.NotifyOnPowerFail,
				Timeout = snapshot.Timeout,
				ActivationType = (ActivationType) snapshot.ActivationType,
				DeviceAddress = snapshot.DeviceAddress,
				NetworkSessionKey = snapshot.NetworkSessionKey,
				ApplicationSessionKey = snapshot.ApplicationSessionKey,
				ApplicationId = snapshot.ApplicationId,
				DeviceId = snapshot.DeviceId,
				EncryptingKey = snapshot.EncryptingKey
			})
		{
			// Replaces the new Guid set by the chained constructor, so a restored interface keeps
			// its saved identity.
			UniqueId = snapshot.UniqueId;
			// A loaded interface starts with its network parameters unmodified, whatever filling
			// them in the initializer left behind.
			NetworkParameters.IsModified = false;
			// The device's register window comes from the interface description. The buffer start
			// address and maximum size are cast to uint and passed as the range's two arguments;
			// for example, start 1000 and size 64 give RegisterAddressRange(1000, 64).
			_children.Add(new LoraDeviceModel(snapshot.Device, this, loraDeviceFactory,
				new RegisterAddressRange((uint) loraInterfaceDescription.BufferStartAddress,
					(uint) loraInterfaceDescription.BufferMaxSize)));
		}

		/// <summary>
		/// The reverse of the snapshot constructor: every network field is copied out, and each
		/// enum is stored as its int value.
		/// </summary>
		public LoraInterfaceSnapshot CreateSnapshot()
		{
			// The interface has exactly one device, the one the host added or the snapshot held.
			var device = _children.OfType<LoraDeviceModel>().Single();
			return new LoraInterfaceSnapshot(
				uniqueId: UniqueId,
				slotNumber: SlotNumber,
				device: device.CreateSnapshot(),
				region: (int) NetworkParameters.Region,
				dataRate: (int) NetworkParameters.DataRate,
				adaptiveMode: NetworkParameters.AdaptiveMode,
				confirmDataTransfer: NetworkParameters.ConfirmDataTransfer,
				notifyOnPowerFail: NetworkParameters.NotifyOnPowerFail,
				timeout: NetworkParameters.Timeout,
				activationType: (int) NetworkParameters.ActivationType,
				deviceAddress: NetworkParameters.DeviceAddress,
				networkSessionKey: NetworkParameters.NetworkSessionKey,
				applicationSessionKey: NetworkParameters.ApplicationSessionKey,
				applicationId: NetworkParameters.ApplicationId,
				deviceId: NetworkParameters.DeviceId,
				encryptingKey: NetworkParameters.EncryptingKey);
		}

		public Guid UniqueId { get; }

		/// <summary>
		/// Parameters built by GetDeviceParameters take the slot number current at the time of
		/// enumeration.
		/// </summary>
		public int SlotNumber { get; set; }

		/// <summary>
		/// Only a module that can report a power loss lets the user change NotifyOnPowerFail.
		/// </summary>
		internal bool CanChangeNotifyOnPowerFail { get; }

		internal NetParameters NetworkParameters { get; }

		/// <summary>
		/// Also true while the network parameters have unsaved changes; clearing it clears theirs.
		/// </summary>
		public bool IsModified
		{
			// True if either flag is set. For example, _isModified false with one changed network
			// field still reports true.
			get => _isModified || NetworkParameters.IsModified;
			set
			{
				// Setting true leaves the network flag as it is. Setting false resets both, so the
				// getter then returns false.
				_isModified = value;
				if (!value)
				{
					NetworkParameters.IsModified = false;
				}
			}
		}

		/// <summary>
		/// The interface is the root of its model tree, so it has no parent.
		/// </summary>
		public IModelInfo ParentModelInfo => null;

		public InterfaceType InterfaceType => InterfaceType.Lora;

		public ModbusMode ModbusMode => ModbusMode.Master;

		/// <summary>
		/// Only children that implement IModbusDeviceInfo are reported as Modbus devices.
		/// </summary>
		public IEnumerable<IModbusDeviceInfo> GetDeviceInfos() => _children.OfType<IModbusDeviceInfo>();

		public INodeContainer CreateNodeContainer(IModuleHost host)
		{
			return _nodeContainerFactory.CreateNodeContainer(this, host);
		}

		/// <summary>
		/// Returns the live list, not a copy. When the host adds or removes children, this model
		/// changes, and so does what CreateSnapshot finds.
		/// </summary>
		public IList<IModelInfo> GetModelChildren()
		{
			return _children;
		}

		public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
		{
			// As with the device, the cache is filled while the caller enumerates.
			_cachedParameters.Clear();
			// Enums go out as their int value and booleans as 1 or 0. Create then writes each one
			// as an invariant-culture string.
			yield return Create(InterfaceParameterName.ActivationType, typeof(byte), Resources.ActivationType,
				(int) NetworkParameters.ActivationType);
			yield return Create(InterfaceParameterName.DevAddress, typeof(string), Resources.DevAddrDescription,
				NetworkParameters.DeviceAddress);
			yield return Create(InterfaceParameterName.NetworkSessionKey, typeof(string), Resources.NwkSKeyDescription,
				NetworkParameters.NetworkSessionKey);
			yield return Create(InterfaceParameterName.AppSessionKey, typeof(string), Resources.AppSKeyDescription,
				NetworkParameters.ApplicationSessionKey);
			yield return Create(InterfaceParameterName.ApplicationIdentifier, typeof(string), Resources.AppEUIDescription,
				NetworkParameters.ApplicationId);
			yield return Create(InterfaceParameterName.DeviceIdentifier, typeof(string), Resources.DevEUIDescription,
				NetworkParameters.DeviceId);
			yield return Create(InterfaceParameterName.AppKey, typeof(string), Resources.AppKeyDescription,
				NetworkParameters.EncryptingKey);
			yield return Create(InterfaceParameterName.Region, typeof(byte), Resources.Region,
				(int) NetworkParameters.Region);
			yield return Create(InterfaceParameterName.DataRate, typeof(byte), Resources.DataRate,
				(int) NetworkParameters.DataRate);
			yield return Create(InterfaceParameterName.AdaptiveDataRate, typeof(byte), Resources.AdaptiveMode,
				NetworkParameters.AdaptiveMode ? 1 : 0);
			yield return Create(InterfaceParameterName.ConfirmDataTransfer, typeof(byte), Resources.DataTransferConfirm,
				NetworkParameters.ConfirmDataTransfer ? 1 : 0);
			yield return Create(InterfaceParameterName.PowerFail, typeof(byte), Resources.NotifyOnPowerFail,
				NetworkParameters.NotifyOnPowerFail ? 1 : 0);
			yield return Create(InterfaceParameterName.TimeOut, typeof(ushort), Resources.Timeout,
				NetworkParameters.Timeout);

			// Keys the cache by parameter name. Dictionary.Add throws on a repeated name, so each
			// name may appear only once per enumeration.
			IParameter Create(string name, Type type, string description, object value)
			{
				var parameter = parameterFactory.Create(name, type, SlotNumber, description);
				// The invariant culture keeps the text parseable by the invariant-culture
				// int.TryParse in UpdateByParameters.
				parameter.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
				_cachedParameters.Add(name, parameter);
				return parameter;
			}
		}

		/// <summary>
		/// Takes the values read from the device back into the network parameters. Each one is
		/// applied on its own; the error lists those that could not be read.
		/// </summary>
		internal void UpdateByParameters(out string error)
		{
			// Collects one line per setting that could not be taken back, instead of stopping at
			// the first one.
			var errors = new StringBuilder();
			// Reads the same keys GetDeviceParameters cached, applying each setting through its
			// own setter lambda.
			UpdateNumber(InterfaceParameterName.ActivationType, Resources.ActivationType,
				value => NetworkParameters.ActivationType = (ActivationType) value);
			UpdateText(InterfaceParameterName.DevAddress, Resources.DevAddrDescription,
				value => NetworkParameters.DeviceAddress = value);
			UpdateText(InterfaceParameterName.NetworkSessionKey, Resources.NwkSKeyDescription,
				value => NetworkParameters.NetworkSessionKey = value);
			UpdateText(InterfaceParameterName.AppSessionKey, Resources.AppSKeyDescription,
				value => NetworkParameters.ApplicationSessionKey = value);
			UpdateText(InterfaceParameterName.ApplicationIdentifier, Resources.AppEUIDescription,
				value => NetworkParameters.ApplicationId = value);
			UpdateText(InterfaceParameterName.DeviceIdentifier, Resources.DevEUIDescription,
				value => NetworkParameters.DeviceId = value);
			UpdateText(InterfaceParameterName.AppKey, Resources.AppKeyDescription,
				value => NetworkParameters.EncryptingKey = value);
			UpdateNumber(InterfaceParameterName.Region, Resources.Region,
				value => NetworkParameters.Region = (RegionIdentifier) value);
			UpdateNumber(InterfaceParameterName.DataRate, Resources.DataRate,
				value => NetworkParameters.DataRate = (DataRate) value);
			// Any nonzero number counts as true, so 2 sets AdaptiveMode just as 1 does.
			UpdateNumber(InterfaceParameterName.AdaptiveDataRate, Resources.AdaptiveMode,
				value => NetworkParameters.AdaptiveMode = value != 0);
			UpdateNumber(InterfaceParameterName.ConfirmDataTransfer, Resources.DataTransferConfirm,
				value => NetworkParameters.ConfirmDataTransfer = value != 0);
			UpdateNumber(InterfaceParameterName.PowerFail, Resources.NotifyOnPowerFail,
				value => NetworkParameters.NotifyOnPowerFail = value != 0);
			// The unchecked cast to ushort keeps only the low 16 bits. For example, 70000 becomes
			// 4464.
			UpdateNumber(InterfaceParameterName.TimeOut, Resources.Timeout,
				value => NetworkParameters.Timeout = (ushort) value);
			// The result is an empty string when every setting was applied.
			error = errors.ToString();
			return;

			void UpdateNumber(string parameterKey, string parameterDescription, Action<int> updatePropertyValue)
			{
				// A missing cache entry and unparsable text both end in the error branch.
				// NumberStyles.Integer allows surrounding whitespace and a sign, so " 12 " parses
				// to 12 while "12a" fails.
				if (_cachedParameters.TryGetValue(parameterKey, out var parameter)
				    && int.TryParse(parameter.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedValue))
				{
					updatePropertyValue(parsedValue);
					return;
				}

				// When the key was never cached, parameter is null here and is passed on as it is.
				errors.AppendLine(LoraDeviceModel.GetErrorString(parameterDescription, parameter));
			}

			void UpdateText(string parameterKey, string parameterDescription, Action<string> updatePropertyValue)
			{
				// Text is rejected only when it is null. An empty string is applied as the new
				// value.
				if (_cachedParameters.TryGetValue(parameterKey, out var parameter) && parameter.Value != null)
				{
					updatePropertyValue(parameter.Value);
					return;
				}

				errors.AppendLine(LoraDeviceModel.GetErrorString(parameterDescription, parameter));
			}
		}

		private readonly INodeContainerFactory _nodeContainerFactory;
		private readonly List<IModelInfo> _children;
		/// <summary>
		/// Filled by GetDeviceParameters and read by UpdateByParameters. It holds entries only from
		/// the most recent enumeration.
		/// </summary>
		private readonly Dictionary<string, IParameter> _cachedParameters;
		private bool _isModified;
	}
}
