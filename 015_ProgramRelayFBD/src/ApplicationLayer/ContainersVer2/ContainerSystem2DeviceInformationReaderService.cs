/*
 * Produces the text rows of the device-information view, each a bold label followed by a value.
 * Three fixed string parameters are read first. Then, for each optional container the device
 * family lists, its descriptor resource is loaded, decoded and parsed into a parameter catalog
 * keyed by unique id. Each listed parameter is read through the Modbus communication service and
 * formatted with the container's localized strings. A missing container description, a missing
 * parameter, or a parameter that fails CheckParameter aborts the whole call, while a failed read
 * only leaves that row without a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.MxProtocolCommon.DataConverters;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    using Parameter = Jalmenex.DeviceContainersVer2.Entities.Parameter;

    internal sealed class ContainerSystem2DeviceInformationReaderService : IDeviceInformationReaderService
    {
        public ContainerSystem2DeviceInformationReaderService(
            IDeviceTarget deviceTarget,
            IDevicePacketResourceRepository packetRepo,
            IModbusParametersCommunicationService communicationService)
        {
            _deviceTarget = deviceTarget ?? throw new ArgumentNullException(nameof(deviceTarget));
            _packetRepo = packetRepo ?? throw new ArgumentNullException(nameof(packetRepo));
            _communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
        }

        public Image Image => _deviceTarget.Image;

        public async Task<IEnumerable<string>> GetDeviceInformation()
        {
            var resultRows = new List<string>();
            // Each fixed row reads its address as a string; because read failures are caught,
            // these three rows always come first, in this order.
            resultRows.Add(await ReadSingleParameter(0xF000, Resources.DeviceInformationConnectedDeviceName));
            resultRows.Add(await ReadSingleParameter(0xF010, Resources.DeviceInformationConnectedDeviceVersion));
            resultRows.Add(await ReadSingleParameter(0xF084, Resources.DeviceInformationConnectedDeviceFactoryNumber));

            // The cast throws if the target's family is not a ContainersVer2System, so every
            // listed container must belong to such a family.
            var system = (ContainersVer2System)_deviceTarget.GetDeviceDescription().DeviceFamily;
            // With no optional parameters the result holds just the three fixed rows.
            foreach (var container in system.DeviceInformationOptionalParameters?.Containers ??
                                      Enumerable.Empty<DeviceInformationOptionalContainer>())
            {
                // The container is matched by Id against the family's descriptions; if several
                // share an Id, the first one is used.
                var containerDescription = ((Jalmenex.ProgrammableRelay.DeviceFamily)system).ContainerDescriptions
                    .FirstOrDefault(c => c.Id == container.Id);

                if (containerDescription is null)
                    throw new InvalidOperationException(
                        string.Format(Resources.DeviceInformationContainerIsMissing, container.Id));

                // Descriptor files are looked up under Components/ in the packet resources, and
                // the catalog is rebuilt for every container.
                var exp = GetExpDataFromFile($"Components/{containerDescription.DetailDescriptorFileName}");
                var containerStrings = exp.GetLocalizedString();
                var parameters = CreateParametersDictionaryByUids(exp);

                foreach (var infoParameter in container.DeviceInformationParameters)
                {
                    // Unlike read errors, a listed uid that is absent from the descriptor stops
                    // the whole call.
                    if (!parameters.ContainsKey(infoParameter.Uid))
                        throw new InvalidOperationException(
                            string.Format(Resources.DeviceInformationParameterWithUidIsMissing, infoParameter.Uid));

                    var parameter = parameters[infoParameter.Uid];
                    CheckParameter(parameter);
                    // Surrounding double quotes are stripped from the display name, so "Mode" in
                    // quotes shows as Mode.
                    var name = parameter.DisplayName.Trim(new[] { '"' });
                    try
                    {
                        // The register text is parsed with hex recognition and narrowed to a
                        // 16-bit address; the byte size and value converter come from the
                        // parameter's type.
                        var address = (ushort)parameter.GetModbusRegister().ParseWithHexRecognitionAsUint();
                        var result = await _communicationService.ReadParameter(
                            address,
                            parameter.GetTypeSize(),
                            parameter.ValueType.Type);
                        resultRows.Add($"<b>{name}:</b> {ConvertParameterValueToUserFriendlyOutput(parameter, result, containerStrings)}");
                    }
                    catch (Exception)
                    {
                        // Any failure in parsing, reading or formatting leaves a label-only row,
                        // so the remaining parameters are still read.
                        resultRows.Add($"<b>{name}:</b>");
                    }
                }
            }

            return resultRows;
        }

        /// <summary>
        /// Always false, matching ExportToProject, which always throws NotSupportedException.
        /// </summary>
        public bool IsExportEnabled => false;

        public void ExportToProject()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Code page used to turn descriptor bytes into text before parsing.
        /// </summary>
        private const int TextCodePage = 1251;
        /// <summary>
        /// One parser instance is shared by all instances of this service.
        /// </summary>
        private static readonly DescriptionParser _parser = new DescriptionParser();
        private readonly IDeviceTarget _deviceTarget;
        private readonly IDevicePacketResourceRepository _packetRepo;
        private readonly IModbusParametersCommunicationService _communicationService;

        /// <summary>
        /// Loads a descriptor resource by path, decodes it with TextCodePage, parses it into an
        /// expression tree and wraps that tree in a ContainerDescriptor.
        /// </summary>
        private ContainerDescriptor GetExpDataFromFile(string filePath)
        {
            var packetInBytes = _packetRepo.GetSpecifiedResource(filePath);

            var expString = Encoding.GetEncoding(TextCodePage)
                .GetString(packetInBytes.ToArray());

            var expr = _parser.Parse(expString);

            return new ContainerDescriptor(expr);
        }

        /// <summary>
        /// Reads a string at a fixed address, with the read size and the StringConverter both set
        /// to 31. Any exception yields the label with no value instead of failing the caller.
        /// </summary>
        private async Task<string> ReadSingleParameter(ushort address, string userName)
        {
            try
            {
                var value = await _communicationService.ReadParameter(
                    address,
                    31,
                    new Jalmenex.MxProtocolCommon.DataConverters.StringConverter(31));
                return $"<b>{userName}</b> {value}";
            }
            catch (Exception)
            {
                return $"<b>{userName}</b>";
            }
        }

        /// <summary>
        /// Used while building catalogs: it accepts any source type and converts by calling
        /// ToString on the value.
        /// </summary>
        private class CatalogStringConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return true;
            }
            public override object ConvertFrom(
                ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Formats a read value by its display type, then adds a string from the container's
        /// localized list when StringNumber points into that list.
        /// </summary>
        private static string ConvertParameterValueToUserFriendlyOutput(
            Parameter parameter,
            object value,
            IList<string> containerStrings)
        {
            string ConvertByDisplayType(MappingTypeEnum displayType, object d, int realLength)
            {
                switch (displayType)
                {
                    // HexNumber prints uppercase hex without a prefix, e.g. 255 as FF; a negative
                    // long prints in two's complement.
                    case MappingTypeEnum.HexNumber
                        when d is ulong longInt:
                        return longInt.ToString("X");

                    case MappingTypeEnum.HexNumber
                        when d is long longInt:
                        return longInt.ToString("X");

                    // A 4-byte value becomes an IPv4 address, high byte first: on a little-endian
                    // machine 0xC0A80001 gives bytes 01 00 A8 C0, which reversed read 192.168.0.1.
                    // Other lengths fall through to ToString.
                    case MappingTypeEnum.IpAddress
                        when d is ulong longInt && realLength == 4:
                        return new IPAddress(Enumerable.Reverse(BitConverter.GetBytes((uint)longInt)).ToArray())
                            .ToString();

                    // Binary handles only ulong values; other types reach the default case.
                    case MappingTypeEnum.Binary
                        when d is ulong longValue:
                        return GetBinaryString(longValue, realLength);

                    default:
                        return d.ToString();
                }
            }
            // Takes the low length bytes, most significant first, each as 8 binary digits
            // separated by spaces: 5 with length 2 gives 00000000 00000101. length must be at
            // least 1, since Aggregate without a seed throws on an empty sequence.
            string GetBinaryString(ulong i, int length)
            {
                return BitConverter
                    .GetBytes(i)
                    .Take(length)
                    .Reverse()
                    .Select(v => Convert.ToString(v, 2).PadLeft(8, '0'))
                    .Aggregate((p, k) => p + " " + k);
            }

            // The real length passed on is the parameter's type size, so the IP and binary forms
            // depend on it.
            var withoutNumber = ConvertByDisplayType(parameter.DisplayType.MappingType, value, parameter.GetTypeSize());
            var number = parameter.StringNumber;
            // A StringNumber of -1, or one at or past the end of the list, returns the plain
            // value.
            if (number == -1 || containerStrings.Count <= number)
            {
                return withoutNumber;
            }
            if (parameter.DisplayType.Type == typeof(EnumValuePointer))
            {
                // For enum pointers the value offsets StringNumber: StringNumber 10 with value 2
                // selects string 12. An index at or past the end, or not above zero, falls back to
                // the plain value.
                var index = Convert.ToInt32(value) + number;
                if (index >= containerStrings.Count || index <= 0)
                {
                    return withoutNumber;
                }
                return containerStrings[index];
            }
            // Other parameters get the string as a suffix, e.g. value 25 becomes "25 " followed by
            // the string at StringNumber.
            return withoutNumber + " " + containerStrings[number];
        }

        /// <summary>
        /// Checks what the reader needs before reading: a Modbus register, a display name that is
        /// not blank after quote trimming, and, for enum pointers, a StringNumber other than -1.
        /// Each failure throws InvalidOperationException naming the parameter's UniqueId.
        /// </summary>
        internal static void CheckParameter(Parameter parameter)
        {
            if (parameter.GetModbusRegister() == null)
            {
                throw new InvalidOperationException(
                    string.Format(Resources.DeviceInformationParameterAddressIsMissing, parameter.UniqueId));
            }
            if (string.IsNullOrWhiteSpace(parameter.DisplayName?.Trim(new[] { '"' })))
            {
                throw new InvalidOperationException(
                    string.Format(Resources.DeviceInformationParameterNameIsMissing, parameter.UniqueId));
            }
            if (parameter.DisplayType.Type == typeof(EnumValuePointer) && parameter.StringNumber == -1)
            {
                throw new InvalidOperationException(
                    string.Format(Resources.DeviceInformationEnumParameterMissingStrings, parameter.UniqueId));
            }
        }

        /// <summary>
        /// Builds catalogs from the descriptor's properties and descriptors sections, flattens
        /// every nested catalog and keys the parameters by UniqueId; ToDictionary throws
        /// ArgumentException if two parameters share an id.
        /// </summary>
        internal static IDictionary<int, Parameter> CreateParametersDictionaryByUids(
            ContainerDescriptor exp)
        {
            var parameters = new ParametersCatalogFactory(
                    exp.GetPropertiesSections().SelectMany(p => p.Children),
                    exp.GetDescriptorsSections().SelectMany(d => d.Children),
                    Enumerable.Empty<DescriptionItem>())
                .CreateCatalogWithParameters(
                    exp.GetNodeCatalogs(),
                    new CatalogStringConverter())
                .SelectMany(c => FindAllTruesCatalogParameters(c));
            return parameters.ToDictionary(p => p.UniqueId, p => p);
        }

        /// <summary>
        /// Collects parameters depth first: a catalog's own parameters come before those of each
        /// nested catalog, recursively.
        /// </summary>
        internal static List<Parameter> FindAllTruesCatalogParameters(ParametersCatalog catalog)
        {
            var result = new List<Parameter>();
            result.AddRange(catalog.GetParameters());
            foreach (var c in catalog.GetNestedCatalogs())
            {
                result.AddRange(FindAllTruesCatalogParameters(c));
            }
            return result;
        }
    }
}
