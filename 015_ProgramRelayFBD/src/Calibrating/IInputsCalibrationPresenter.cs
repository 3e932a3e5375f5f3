/*
 * Runs an input measurement asynchronously on a device through a wizard and task dialog, with stop
 * and reset controls.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating;

public interface IInputsCalibrationPresenter
{
    void SetStopSignal();

    void ResetCancelEvent();

    string GetDisplayedText();

    /// <summary>
    /// isCanceled tells the restore whether the run was aborted.
    /// </summary>
    void RestoreDeviceParameters(Device device, bool isCanceled);

    Task PerformMeasurement(IWizard wizard, NTaskDialog dlg, Device device);

    void ResetTimeFilter();
}
