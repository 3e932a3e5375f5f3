using System.Drawing;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A device that a project can be made for: its description, its picture and the files that
    /// the program needs to work with it.
    /// </summary>
    public abstract class BaseDeviceTarget
    {
        protected BaseDeviceTarget(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }

        public DeviceDescription DeviceDescription { get; }

        /// <summary>
        /// Name of the device that the user sees.
        /// </summary>
        public string DeviceName => DeviceDescription.Name;

        /// <summary>
        /// Group of devices that the target is offered in.
        /// </summary>
        public string GroupName => DeviceDescription.GroupName;

        /// <summary>
        /// Picture of the device, when the target has one at hand.
        /// </summary>
        public Image Image { get; protected set; }

        public DeviceDescription GetDeviceDescription() => DeviceDescription;

        /// <summary>
        /// Value of the DEV parameter of the device, by which targets are looked up.
        /// </summary>
        public string GetDevParameterValue() => DeviceDescription.Dev;

        public virtual Image CreateDeviceImage() => Image;

        /// <summary>
        /// Puts the files of the device where the program looks for them.
        /// </summary>
        public virtual void Deploy()
        {
        }

        /// <summary>
        /// Removes what Deploy put in place.
        /// </summary>
        public virtual void CleanupDeployment()
        {
        }

        public override string ToString() => DeviceDescription?.Name;
    }
}
