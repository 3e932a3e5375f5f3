/*
 * Extracts the device packet archive named at construction, either completely into a directory or
 * only its firmware entries. For firmware, the target directory is created when missing. The
 * version entry must extract, or FirmwareNotFoundException is thrown. The firmware file is
 * extracted afterwards, and whether it was found does not change the outcome.
 */
using System.IO;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public class ExtractDeviceResourcesService : IExtractDeviceResourcesService
	{
		private readonly string _devicePacketFileName;

		public ExtractDeviceResourcesService(string devicePacketFileName)
		{
			_devicePacketFileName = devicePacketFileName;
		}

		public void ExtractAllResourcesTo(string path)
		{
			Zipper.ExtractToDirectory(path, _devicePacketFileName);
		}

		public void ExtractFirmwareFilesTo(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			if (!Zipper.TryExtractEntryToDirectory(DevicePacketZipEntryNames.FirmwareVersionFileName, _devicePacketFileName, path))
			{
				throw new FirmwareNotFoundException(Resources.FirmwareFileIsMissingInPackage);
			}

			Zipper.TryExtractEntryToDirectory(DevicePacketZipEntryNames.FirmwareFileName, _devicePacketFileName, path);
		}
	}

	internal class DevicePacketZipEntryNames
	{
		internal const string FirmwareVersionFileName = "firmware.ver";
		internal const string FirmwareFileName = "firmware.fw";
	}
}
