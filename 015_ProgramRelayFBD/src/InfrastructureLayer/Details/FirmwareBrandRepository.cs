/*
 * Loads firmware images and versions for a device, keyed by its loader device version. The bytes
 * come from the current brand's targets source, and the version comes from the injected version
 * map.
 */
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
      // A null stream means this device has no firmware, and null is returned. The stream must
      // support Length and Position.
      using (var firmwareStream = Brand.Current.GetTargetsSource().GetFileFirmware(description.LoaderDeviceVersion))
      {
        if (firmwareStream == null)
          return null;

        var buff = new byte[firmwareStream.Length];
        firmwareStream.Position = 0L;

        // Reads repeatedly until the whole buffer is filled or the stream ends.
        var offset = 0;
        while (offset < buff.Length)
        {
          var count = firmwareStream.Read(buff, offset, buff.Length - offset);
          if (count <= 0)
            break;
          offset += count;
        }

        // The version lookup runs after the bytes are read. If the stream ends early, the tail of
        // the buffer stays zero.
        return new Firmware(LoadVersionOnlyByDeviceDescription(description), buff);
      }
    }

    public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description)
    {
      return FirmwareVersion.FromString(_mapVersions.GetVersionScheme(description.LoaderDeviceVersion).Version);
    }
  }
}
