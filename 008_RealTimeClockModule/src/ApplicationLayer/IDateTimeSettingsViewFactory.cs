/*
 * Declares how the presenter gets its view created for it.
 */
namespace RealTimeClockModule.ApplicationLayer;

public interface IDateTimeSettingsViewFactory
{
    IDateTimeSettingsView CreateDateTimeSettingsView(DateTimeSettingsPresenter viewModel);
}
