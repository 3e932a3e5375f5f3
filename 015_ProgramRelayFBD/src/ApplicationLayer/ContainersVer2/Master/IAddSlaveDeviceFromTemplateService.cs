/*
 * An internal service that adds from a DeviceTemplateData value.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal interface IAddSlaveDeviceFromTemplateService
{
    void Add(DeviceTemplateData deviceTemplateData);
}
