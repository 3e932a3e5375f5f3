/*
 * Presenter for choosing what to calibrate: it supplies input, extended and output wizard pages,
 * reads and writes POU parameters, and disables or enables logic.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
public interface IElementSelectionPresenter
{
    IWizardPage CreateInputCalibrationTypeSelection();
    IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback);
    IEnumerable<IWizardPage> GetOutputPages();
    IEnumerable<Parameter> GetPouParameters();
    void PrepareAnalogOutputsCalibrating();
    void ReadPouParameters();
    void WritePouParameters();
    void DisableLogic();
    void EnableLogic();
}
