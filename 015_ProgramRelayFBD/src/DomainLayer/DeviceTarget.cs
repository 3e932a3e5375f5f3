/*
 * Builds a device target from a device description through the base constructor, then attaches the
 * given image to it.
 */
using System.Drawing;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class DeviceTarget : BaseDeviceTarget, IDeviceTarget
    {
        public DeviceTarget(
            DeviceDescription deviceDescription,
            Image deviceImage)
            : base(deviceDescription)
        {
            Image = deviceImage;
        }
    }
}
