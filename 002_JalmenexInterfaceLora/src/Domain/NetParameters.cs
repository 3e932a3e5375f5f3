/*
 * Holds the Lora network settings: region, data rate, adaptive mode, confirmation, power-fail
 * notice, timeout, activation type, and the address, id and key strings. Each setter stores a
 * value and raises IsModified only when the new value differs from the old one.
 */
namespace Jalmenex.InterfaceLora.Domain
{
	
	internal sealed class NetParameters
	{
		public RegionIdentifier Region
		{
			get => _region;
			set
			{
				if (_region == value)
				{
					return;
				}

				_region = value;
				IsModified = true;
			}
		}

		public DataRate DataRate
		{
			get => _dataRate;
			set
			{
				if (_dataRate == value)
				{
					return;
				}

				_dataRate = value;
				IsModified = true;
			}
		}

		public bool AdaptiveMode
		{
			get => _adaptiveMode;
			set
			{
				if (_adaptiveMode == value)
				{
					return;
				}

				_adaptiveMode = value;
				IsModified = true;
			}
		}

		public bool ConfirmDataTransfer
		{
			get => _confirmDataTransfer;
			set
			{
				if (_confirmDataTransfer == value)
				{
					return;
				}

				_confirmDataTransfer = value;
				IsModified = true;
			}
		}

		public bool NotifyOnPowerFail
		{
			get => _notifyOnPowerFail;
			set
			{
				if (_notifyOnPowerFail == value)
				{
					return;
				}

				_notifyOnPowerFail = value;
				IsModified = true;
			}
		}

		public ushort Timeout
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

		public ActivationType ActivationType
		{
			get => _activationType;
			set
			{
				if (_activationType == value)
				{
					return;
				}

				_activationType = value;
				IsModified = true;
			}
		}

		/// <summary>
		/// The string properties compare with ==, which is an ordinal value comparison, so a change
		/// in letter case alone still counts as a modification. No format or length check happens
		/// here; any string, null included, is stored as given.
		/// </summary>
		public string DeviceAddress
		{
			get => _deviceAddress;
			set
			{
				if (_deviceAddress == value)
				{
					return;
				}

				_deviceAddress = value;
				IsModified = true;
			}
		}

		public string NetworkSessionKey
		{
			get => _networkSessionKey;
			set
			{
				if (_networkSessionKey == value)
				{
					return;
				}

				_networkSessionKey = value;
				IsModified = true;
			}
		}

		public string ApplicationSessionKey
		{
			get => _applicationSessionKey;
			set
			{
				if (_applicationSessionKey == value)
				{
					return;
				}

				_applicationSessionKey = value;
				IsModified = true;
			}
		}

		public string ApplicationId
		{
			get => _applicationId;
			set
			{
				if (_applicationId == value)
				{
					return;
				}

				_applicationId = value;
				IsModified = true;
			}
		}

		public string DeviceId
		{
			get => _deviceId;
			set
			{
				if (_deviceId == value)
				{
					return;
				}

				_deviceId = value;
				IsModified = true;
			}
		}

		public string EncryptingKey
		{
			get => _encryptingKey;
			set
			{
				if (_encryptingKey == value)
				{
					return;
				}

				_encryptingKey = value;
				IsModified = true;
			}
		}

		/// <summary>
		/// Set by the setters, never reset inside this class; a caller must clear it after saving.
		/// </summary>
		public bool IsModified { get; set; }

		private RegionIdentifier _region;
		/// <summary>
		/// Defaults for a new instance: DR4 data rate and a timeout of 5. Region and activation
		/// type start at their enums' default value, and the three flags start false.
		/// </summary>
		private DataRate _dataRate = DataRate.DR4;
		private bool _adaptiveMode;
		private bool _confirmDataTransfer;
		private bool _notifyOnPowerFail;
		private ushort _timeout = 5;
		private ActivationType _activationType;

		/// <summary>
		/// The string defaults are all F characters, 8 long for the device address, 32 for the
		/// three keys and 16 for the two ids.
		/// </summary>
		private string _deviceAddress = "FFFFFFFF";
		private string _networkSessionKey = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
		private string _applicationSessionKey = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
		private string _applicationId = "FFFFFFFFFFFFFFFF";
		private string _deviceId = "FFFFFFFFFFFFFFFF";
		private string _encryptingKey = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
	}
}
