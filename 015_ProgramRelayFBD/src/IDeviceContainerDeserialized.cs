/*
 * Declares one internal callback that receives a deserialized Device.
 */
namespace ProgramRelayFBD
{
    internal interface IDeviceContainerDeserialized
    {
        void OnDeviceContainerDeserialized(Device device);
    }
}
