/*
 * Contract for a presenter that prepares analog input or output calibration for a device, supplies
 * the wizard pages for each stage, and reads or writes POU parameters.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating;

public interface IElementSelectionPresenter
{
    void PrepareAnalogInputsCalibrating(Device device);

    void PrepareAnalogOutputsCalibrating(Device device);

    IList<IWizardPage> GetInputsPages();

    void ReadPouParameters(Device device);

    /// <summary>
    /// Receives an Action that the returned extended pages can call to step the wizard forward.
    /// </summary>
    IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback);

    void WritePouParameters(Device device);

    IEnumerable<Parameter> GetPouParameters();

    IEnumerable<IWizardPage> GetOutputPages();

    string AdditionalInfo { get; }
}
