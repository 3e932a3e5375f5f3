/*
 * Builds the analog input calibration wizard and supplies the output page. The constructor wires
 * one AnalogInputsModel, with settings sized to the device's input count, into every input page:
 * the setup page, one measurement page per point, then the result page. Because they share that
 * model, values applied on the first page drive the measurements and the coefficients shown at the
 * end. ReadPouParameters stores the "pou" group before calibration and WritePouParameters writes
 * it back.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Calibrating.PRMx3;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters;

/// <summary>
/// Калибровка входов прибора в трех точках (минимум, середина, максимум) и калибровка его
/// аналоговых выходов.
/// </summary>
public sealed class ElementSelectionPresenter : IElementSelectionPresenter
{
    private readonly CalibratingDataModel _model;
    private readonly Device _device;
    private readonly List<IWizardPage> _pagesInputs;

    public ElementSelectionPresenter(CalibratingDataModel model, Device device)
    {
        _model = model;
        _device = device;

        var description = model.GetDeviceDescription();
        var settings = new AnalogInputsSettings(description.GetAnalogInputCount());
        var inputsModel = new AnalogInputsModel(model, settings);
        var agentFactory = new PrmInputsAgentFactory(settings);

        _pagesInputs = new List<IWizardPage> { new AnalogInputsPage(new AnalogInputsPresenter(inputsModel, model, settings), device) };
        // Points is enumerated once here. The default gives three measurement pages in the order
        // Minimum, Middle, Maximum.
        _pagesInputs.AddRange(inputsModel.Points.Select(point =>
            (IWizardPage)new InputsCalibrationPage(new InputsCalibrationPresenter(inputsModel, device, point, agentFactory), device)));
        // The result page has an empty message and an information icon, and lists the coefficients
        // from the shared model.
        _pagesInputs.Add(new InfoPage(new InfoPresenter(Resources.String381, string.Empty, inputsModel, false)));
    }

    public string AdditionalInfo => null;

    public void PrepareAnalogInputsCalibrating(Device device)
    {
        device.DisableLogic(_model.GetDeviceDescription());
    }

    public void PrepareAnalogOutputsCalibrating(Device device)
    {
        device.DisableLogic(_model.GetDeviceDescription());
    }

    public IList<IWizardPage> GetInputsPages()
    {
        return _pagesInputs;
    }

    /// <summary>
    /// Запоминает настройки входов, которые калибровка меняет.
    /// </summary>
    public void ReadPouParameters(Device device)
    {
        var parameters = _model.Parameters["pou"];
        // An empty group skips the device read. After a failed read, the thrown message is the
        // error of the first parameter that carries one.
        if (parameters.Length > 0 && !device.OpenAndRead(parameters))
            throw new InvalidOperationException(parameters.First(p => p.Error != null).Error);
    }

    public IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback)
    {
        yield break;
    }

    /// <summary>
    /// Возвращает настройки входов, прочитанные до калибровки.
    /// </summary>
    public void WritePouParameters(Device device)
    {
        // Only parameters that got a value from the read are written back. The loop stops at the
        // first failed write, and earlier parameters stay written.
        foreach (var parameter in _model.Parameters["pou"].Where(p => p.Value != null))
        {
            if (!device.WriteParameter(parameter))
                throw new InvalidOperationException(string.Format(Resources.String367, parameter.Index + 1, parameter.Error));
        }
    }

    public IEnumerable<Parameter> GetPouParameters()
    {
        return _model.Parameters["pou"];
    }

    public IEnumerable<IWizardPage> GetOutputPages()
    {
        var count = _model.GetDeviceDescription().GetAnalogOutputCount();
        // A device without analog outputs gets no output page. Otherwise one page covers all
        // outputs, with settings sized to the output count.
        if (count == 0)
            yield break;
        yield return new PRMx3.Views.AnalogOutputsPage(new AnalogOutputsPresenter(new AnalogOutputsAgent(_model, _device, new AnalogOutputsSettings(count))));
    }
}
