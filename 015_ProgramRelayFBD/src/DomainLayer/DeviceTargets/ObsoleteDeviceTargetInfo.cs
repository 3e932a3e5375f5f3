/*
 * Settable record of an obsolete device target's DevValue, name and last supported version.
 */
namespace ProgramRelayFBD.DomainLayer.DeviceTargets;

public sealed class ObsoleteDeviceTargetInfo
{
    public string DevValue { get; set; }

    public string Name { get; set; }

    public string LastSupportedVersion { get; set; }
}
