/*
 * Looks up information about an obsolete device target by its DEV value.
 */
namespace ProgramRelayFBD.DomainLayer.DeviceTargets;

public interface IObsoleteDeviceTargetRepository
{
    ObsoleteDeviceTargetInfo GetByDevValue(string devValue);
}
