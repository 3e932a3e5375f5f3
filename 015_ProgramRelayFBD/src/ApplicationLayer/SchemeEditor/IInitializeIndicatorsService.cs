/*
 * Declares one void call that takes a DeviceDescription and a status panel indicators presenter.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IInitializeIndicatorsService
{
    void InitializeByDeviceDescription(DeviceDescription description, IStatusPanelIndicatorsPresenter presenter);
}
