/*
 * Creates a new DeviceSettingsView bound to the given presenter on every call.
 */
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Factories
{
  internal sealed class DeviceSettingsViewFactory
  {
    internal Views.DeviceSettingsView Create(DeviceSettingsPresenter presenter)
    {
      return new Views.DeviceSettingsView(presenter);
    }
  }
}
