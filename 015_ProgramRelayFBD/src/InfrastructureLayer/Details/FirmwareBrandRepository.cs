using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  public class FirmwareBrandRepository : IFirmwareRepository
  {
    private readonly List<VersionSchema> _mapVersions;

    internal FirmwareBrandRepository(List<VersionSchema> mapVersions)
    {
      _mapVersions = mapVersions;
    }

    public Firmware LoadByDeviceDescription(DeviceDescription description)
    {
      // Returns null when the brand supplies no firmware file for this loader version.
      using (var firmwareStream = Brand.Current.GetTargetsSource().GetFileFirmware(description.LoaderDeviceVersion))
      {
        if (firmwareStream == null)
          return null;

        var buff = new byte[firmwareStream.Length];
        // Rewinds in case the source stream is handed over with its position already moved.
        firmwareStream.Position = 0L;

        // A single Read call is relied on to fill the whole buffer.
        firmwareStream.Read(buff, 0, buff.Length);

        return new Firmware(LoadVersionOnlyByDeviceDescription(description), buff);
      }
    }

    /// <summary>
    /// Reads the version from the schema map alone, without opening the firmware file.
    /// </summary>
    public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description)
    {
      return FirmwareVersion.FromString(_mapVersions.GetVersionScheme(description.LoaderDeviceVersion).Version);
    }
  }
}
