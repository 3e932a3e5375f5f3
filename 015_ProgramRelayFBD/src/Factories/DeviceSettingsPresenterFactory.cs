/*
 * Creates a DeviceSettingsPresenter from the main presenter and an optional view factory that
 * defaults to null.
 */
namespace ProgramRelayFBD.Factories
{
	using ProgramRelayFBD.Presenters;

	internal sealed class DeviceSettingsPresenterFactory
	{
		internal DeviceSettingsPresenter Create(FormPresenter mainPresenter, DeviceSettingsViewFactory viewFactory = null) =>
			new DeviceSettingsPresenter(mainPresenter, viewFactory);
	}
}
