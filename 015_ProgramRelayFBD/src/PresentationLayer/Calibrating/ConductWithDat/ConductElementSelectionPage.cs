using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;

/// <summary>
/// Первая страница калибровки прибора с входами проводимости: выходы выбрать можно, только если
/// они у прибора есть.
/// </summary>
public sealed class ConductElementSelectionPage : ElementSelectionPage
{
    public ConductElementSelectionPage(Device device, DeviceDescription deviceDescription, IElementSelectionPresenter presenter) : base(presenter)
    {
        Title = deviceDescription.Name;
        OutputsEnabled = deviceDescription.GetAnalogOutputCount() > 0;
    }
}
