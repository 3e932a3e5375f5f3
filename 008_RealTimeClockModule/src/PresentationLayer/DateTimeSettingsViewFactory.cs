/*
 * A factory that gives each presenter a new DateTimeSettingsView bound to it.
 */
using RealTimeClockModule.ApplicationLayer;

namespace RealTimeClockModule.PresentationLayer;

public class DateTimeSettingsViewFactory : IDateTimeSettingsViewFactory
{
    public IDateTimeSettingsView CreateDateTimeSettingsView(DateTimeSettingsPresenter viewModel) =>
        new DateTimeSettingsView(viewModel);
}
