using System;

namespace RealTimeClockModule.ApplicationLayer;

/// <summary>
/// The view shows what the presenter pushes; its own edits go back through the presenter.
/// </summary>
public interface IDateTimeSettingsView
{
    void UpdateDateTime(DateTime realDateTime);

    void UpdateTimeZone(TimeZoneInfo timeZone);
}
