/*
 * Builds a list of HTML-bolded text lines that describe a connected device by reading Modbus
 * registers. GetDeviceInformation first reads three fixed identification registers through
 * ReadIdentificationLine. It then goes through each optional container listed by the device
 * family: it loads the container template, flattens the template's parameter catalogs into a
 * dictionary keyed by unique id, checks each listed parameter with EnforceParameterInvariants,
 * reads it and formats it with ConvertParameterValueToUserFriendlyOutput. A failed read gives a
 * label with no value, while a missing container, parameter, address, name or enum string throws
 * InvalidOperationException. Export is not offered: IsExportEnabled returns false and
 * ExportToProject throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using Parameter = Jalmenex.DeviceContainersVer2.Entities.Parameter;

	internal sealed class ReadDeviceInformationService : IReadDeviceInformationService
	{
		/// <summary>
		/// Only the target and the communication service are checked for null; the two repositories
		/// are used only when the device family lists optional containers.
		/// </summary>
		public ReadDeviceInformationService(IDeviceTarget deviceTarget, IModbusParameterCommunication communicationService, IContainerTemplateRepository containerTemplateRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			if (deviceTarget == null)
			{
				throw new ArgumentNullException("deviceTarget");
			}
			if (communicationService == null)
			{
				throw new ArgumentNullException("communicationService");
			}
			this._deviceTarget = deviceTarget;
			this._communicationService = communicationService;
			this._containerTemplateRepository = containerTemplateRepository;
			this._deviceDescriptionRepository = deviceDescriptionRepository;
		}

		public System.Drawing.Image Image
		{
			get
			{
				return this._deviceTarget.Image;
			}
		}

		public bool IsExportEnabled
		{
			get
			{
				return false;
			}
		}

		public void ExportToProject()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Lines come out in a fixed order: the name, version and factory-number lines, then one
		/// line per optional parameter, in container order and then parameter order.
		/// </summary>
		public async Task<IEnumerable<string>> GetDeviceInformation()
		{
			List<string> result = new List<string>();
			result.Add(await this.ReadIdentificationLine(0xF000, Resources.DeviceInformationConnectedDeviceName));
			result.Add(await this.ReadIdentificationLine(0xF010, Resources.DeviceInformationConnectedDeviceVersion));
			result.Add(await this.ReadIdentificationLine(0xF084, Resources.DeviceInformationConnectedDeviceFactoryNumber));
			// The direct cast throws InvalidCastException if the target's family is not a
			// ContainersVer2System.
			ContainersVer2System deviceFamily = (ContainersVer2System)this._deviceTarget.GetDeviceDescription().DeviceFamily;
			IEnumerable<DeviceInformationOptionalContainer> optionalContainers = deviceFamily.DeviceInformationOptionalParameters?.Containers;
			// A family with no optional-parameter section gives a null here, which becomes an
			// empty sequence, so the result holds just the three identification lines.
			foreach (DeviceInformationOptionalContainer container in optionalContainers ?? Enumerable.Empty<DeviceInformationOptionalContainer>())
			{
				ContainerDescription containerDescription = deviceFamily.ContainerDescriptions.FirstOrDefault((ContainerDescription c) => c.Id == container.Id);
				if (containerDescription == null)
				{
					throw new InvalidOperationException(string.Format(Resources.DeviceInformationContainerIsMissing, container.Id));
				}
				ContainerDescriptor containerDescriptor = await this._containerTemplateRepository.LoadContainerByNameAsync(containerDescription.Name, this._deviceDescriptionRepository);
				// The container's string table is read once and shared by all its parameters,
				// whose StringNumber values index into it.
				List<string> containerStrings = containerDescriptor.GetStringsSection().GetStrings(null).ToList<string>();
				IDictionary<int, Parameter> parameters = this.SelectParametersFromContainer(containerDescriptor);
				foreach (DeviceInformationParameter informationParameter in container.DeviceInformationParameters)
				{
					if (!parameters.ContainsKey(informationParameter.Uid))
					{
						throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterWithUidIsMissing, informationParameter.Uid));
					}
					Parameter parameter = parameters[informationParameter.Uid];
					// This check runs outside the try block, so a broken parameter description
					// aborts the whole call, unlike a failed read.
					ReadDeviceInformationService.EnforceParameterInvariants(parameter);
					string displayName = parameter.DisplayName.Trim('"');
					try
					{
						// The parsed uint is cast to ushort, so only its low 16 bits are kept as
						// the register address.
						ushort address = (ushort)parameter.GetModbusRegister().ParseWithHexRecognitionAsUint();
						object value = await this._communicationService.ReadParameter(address, parameter.GetTypeSize(), parameter.ValueType.Type, CancellationToken.None);
						result.Add("<b>" + displayName + ":</b> " + ReadDeviceInformationService.ConvertParameterValueToUserFriendlyOutput(parameter, value, containerStrings));
					}
					catch (Exception)
					{
						result.Add("<b>" + displayName + ":</b>");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds catalogs from the children of the properties and descriptors sections, flattens
		/// nested catalogs, and keys every parameter by UniqueId; ToDictionary throws
		/// ArgumentException if two parameters share a UniqueId.
		/// </summary>
		private IDictionary<int, Parameter> SelectParametersFromContainer(ContainerDescriptor containerDescriptor)
		{
			return new ParametersCatalogFactory(containerDescriptor.GetPropertiesSections().SelectMany((DescriptionItem p) => p.Children), containerDescriptor.GetDescriptorsSections().SelectMany((DescriptionItem d) => d.Children), new FindDescriptorSectionService(), 0, null)
				.CreateCatalogWithParameters(containerDescriptor.GetNodeCatalogs(), new ReadDeviceInformationService.CatalogStringConverter(), new AutoParamSettings(0, 0), null)
				.SelectMany(ReadDeviceInformationService.GetNestedParameters)
				.ToDictionary((Parameter p) => p.UniqueId, (Parameter p) => p);
		}

		/// <summary>
		/// Recursive depth-first walk: a catalog's own parameters come before those of its nested
		/// catalogs, to any depth.
		/// </summary>
		private static IEnumerable<Parameter> GetNestedParameters(ParametersCatalog catalog)
		{
			return Enumerable.Concat<Parameter>(catalog.GetParameters(), Enumerable.SelectMany<ParametersCatalog, Parameter>(catalog.GetNestedCatalogs(), new System.Func<ParametersCatalog, IEnumerable<Parameter>>(ReadDeviceInformationService.GetNestedParameters)));
		}

		private static void EnforceParameterInvariants(Parameter parameter)
		{
			if (parameter.GetModbusRegister() == null)
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterAddressIsMissing, parameter.UniqueId));
			}
			string displayName = parameter.DisplayName;
			// Surrounding quotes are trimmed first, so a name made only of quotes, such as two
			// quote marks, counts as missing.
			if (string.IsNullOrWhiteSpace((displayName != null) ? displayName.Trim(new char[]
			{
				'"'
			}) : null))
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterNameIsMissing, parameter.UniqueId));
			}
			// An enum-displayed parameter needs a base string index, because its value is turned
			// into text through the container strings.
			if (parameter.DisplayType.Type == typeof(EnumValuePointer) && parameter.StringNumber == -1)
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationEnumParameterMissingStrings, parameter.UniqueId));
			}
		}

		private static string ConvertParameterValueToUserFriendlyOutput(Parameter parameter, object value, IList<string> containerStrings)
		{
			// Hex, IP address and binary formats are applied only to the listed boxed types; every
			// other case falls back to ToString.
			Func<MappingTypeEnum, object, int, string> ConvertByDisplayType = delegate(MappingTypeEnum displayType, object d, int realLength)
			{
				if (displayType == MappingTypeEnum.Hex && d is ulong)
				{
					return ((ulong)d).ToString("X");
				}
				if (displayType == MappingTypeEnum.Hex && d is long)
				{
					return ((long)d).ToString("X");
				}
				if (displayType == MappingTypeEnum.IpAddress && d is ulong && realLength == 4)
				{
					// BitConverter gives machine byte order; on a little-endian machine 0xC0A80001
					// becomes bytes 01 00 A8 C0, which are reversed to 192.168.0.1.
					return new IPAddress(Enumerable.Reverse(BitConverter.GetBytes((uint)((ulong)d))).ToArray<byte>()).ToString();
				}
				if (displayType == MappingTypeEnum.Binary && d is ulong)
				{
					return ReadDeviceInformationService.GetBinaryString((ulong)d, realLength);
				}
				return d.ToString();
			};
			string formattedValue = ConvertByDisplayType(parameter.DisplayType.MappingType, value, parameter.GetTypeSize());
			int stringNumber = parameter.StringNumber;
			// StringNumber -1, or an index past the end of the string table, leaves the plain
			// formatted value.
			if (stringNumber == -1 || containerStrings.Count <= stringNumber)
			{
				return formattedValue;
			}
			if (parameter.DisplayType.Type != typeof(EnumValuePointer))
			{
				// For a non-enum parameter the string is appended after the value, for example
				// "12" and "V" give "12 V".
				return formattedValue + " " + containerStrings[stringNumber];
			}
			// For an enum the value offsets the base index: StringNumber 5 and value 2 select
			// string 7.
			int enumStringNumber = Convert.ToInt32(value) + stringNumber;
			// An index of zero or below, or past the end, falls back to the formatted value, so
			// string 0 is never chosen here.
			if (enumStringNumber >= containerStrings.Count || enumStringNumber <= 0)
			{
				return formattedValue;
			}
			return containerStrings[enumStringNumber];
		}

		/// <summary>
		/// Takes the first length bytes of the machine-order byte array and reverses them; on a
		/// little-endian machine 0x0105 with length 2 gives "00000001 00000101". Length 0 makes
		/// Aggregate throw on an empty sequence, which the caller's catch turns into a bare label.
		/// </summary>
		private static string GetBinaryString(ulong i, int length)
		{
			return BitConverter.GetBytes(i).Take(length).Reverse<byte>().Select((byte v) => Convert.ToString(v, 2).PadLeft(8, '0')).Aggregate((string p, string k) => p + " " + k);
		}

		/// <summary>
		/// Reads a string parameter with size 31 at the given address; on any exception it returns
		/// only the bold label.
		/// </summary>
		private async Task<string> ReadIdentificationLine(ushort address, string userName)
		{
			try
			{
				object value = await this._communicationService.ReadParameter(address, 31, typeof(string), CancellationToken.None);
				return string.Format("<b>{0}</b> {1}", userName, value);
			}
			catch (Exception)
			{
				return "<b>" + userName + "</b>";
			}
		}

		private readonly IDeviceTarget _deviceTarget;

		private readonly IModbusParameterCommunication _communicationService;

		private readonly IContainerTemplateRepository _containerTemplateRepository;

		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

		/// <summary>
		/// Converts any source value to its ToString text; a null value throws
		/// NullReferenceException.
		/// </summary>
		private class CatalogStringConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return true;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				return value.ToString();
			}
		}
	}
}
