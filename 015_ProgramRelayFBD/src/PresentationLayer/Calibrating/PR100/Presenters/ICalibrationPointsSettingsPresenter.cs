/*
 * Presenter for a sensor's calibration points; it builds the following wizard pages and prepares
 * calibration.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
public interface ICalibrationPointsSettingsPresenter
{
    string SensorName { get; }
    IEnumerable<CalibrationPoint> CalibrationPoints { get; }
    IEnumerable<IWizardPage> CreateFollowingPages();
    void PrepareToCalibrate();
}
