/*
 * Pairs a device description with its version string and a slot number that can be changed later,
 * and renders all three as space-separated text.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
	public sealed class ConfigurationItem
	{
		private readonly DeviceDescription _deviceDescription;

		private readonly string _deviceVersion;

		private uint _slotNumber;

		public uint SlotNumber
		{
			get
			{
				return _slotNumber;
			}
			set
			{
				_slotNumber = value;
			}
		}

		public DeviceDescription DeviceDescription
		{
			get
			{
				return _deviceDescription;
			}
		}

		public string DeviceVersion
		{
			get
			{
				return _deviceVersion;
			}
		}

		public ConfigurationItem(DeviceDescription deviceDescription, string deviceVersion)
		{
			_deviceDescription = deviceDescription;
			_deviceVersion = deviceVersion;
		}

		public override string ToString()
		{
			// Reads Dev from the description, so a null description, which the constructor
			// accepts, fails only when the text is built.
			return _deviceDescription.Dev + " " + _deviceVersion + " " + _slotNumber.ToString();
		}
	}
}
