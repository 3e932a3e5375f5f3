/*
 * Declares one initialization call that takes a device description and a form view.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Strategies
{
    interface IIndicatorBehavior
    {
        void Initialize(DeviceDescription description, IFormView mainForm);
    }
}
