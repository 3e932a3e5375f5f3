/*
 * Turns a calibration model, the user's reference values and a parameter channel into an ordered
 * list of steps. Each selected channel gets its steps from a factory chosen by the model's type.
 * One last step writes back the sensor type, mode and filter time that SaveSettings read earlier.
 * Cancel and error recovery run that same restore, so SaveSettings must have run first, or there
 * is nothing saved to restore.
 */
using ProgramRelayFBD.Calibrating;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.Presenters;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Шаги калибровки выбранных каналов, друг за другом; последний шаг и отмена возвращают каналам
/// тип датчика, режим и фильтр, которые были до калибровки.
/// </summary>
internal sealed class Calibrator : ICalibrator
{
    private readonly ICalibrationModel _model;
    private readonly List<float> _userInput;
    private readonly IParametersCommunication _communication;
    private readonly List<Parameter> _saved = new();

    public Calibrator(ICalibrationModel model, List<float> userInput, IParametersCommunication communication)
    {
        _model = model;
        _userInput = userInput;
        _communication = communication;
    }

    public Action CancelCalibration => RestoreSettings;

    public Action ErrorRestore => RestoreSettings;

    /// <summary>
    /// Built anew on each enumeration, with new factories each time. The last tuple has an empty
    /// message, so a steps page runs it without waiting, and int.MaxValue as its channel.
    /// </summary>
    public IEnumerable<(Action, string, int)> Steps =>
        _model.SelectedChannels
            .SelectMany(channel => CreateFactory(channel).CreateSteps(channel, _userInput, new ChannelIndexer(channel)))
            .Append((RestoreSettings, string.Empty, int.MaxValue));

    public void SaveSettings()
    {
        // Clearing first lets a repeated call replace the saved values instead of appending. Three
        // parameters are read per channel, so two channels save six.
        _saved.Clear();
        foreach (var channel in _model.SelectedChannels)
        {
            foreach (var parameter in new[] { CalibrationParameters.SensorType(channel), CalibrationParameters.SensorMode(channel), CalibrationParameters.FilterTime(channel) })
            {
                // A failed read stops at that parameter, and _saved keeps the parameters read
                // before it.
                if (!_communication.OpenAndRead(parameter))
                    throw new InvalidOperationException(parameter.Error);
                _saved.Add(parameter);
            }
        }
    }

    private void RestoreSettings()
    {
        // All parameters are written in one call, and any false result raises one error even if
        // the others were written.
        if (_communication.OpenAndWrite(_saved).Any(result => !result))
            throw new InvalidOperationException(Properties.Resources.Calibration_CannotWriteMultipleParametersRetry);
    }

    private CalibrationStepsFactory CreateFactory(int channel)
    {
        // An unknown model type throws only when Steps is enumerated, and the exception names the
        // type.
        return _model switch
        {
            CdmCalibrationModel cdm => new CdmCalibrationStepsFactory(cdm.FilterTime, cdm.TotalChannelsCount, channel, _communication,
                new CdmInputIndexer(channel, cdm.AllAnalogChannelsOnDevice, CdmVoltagePolarity.Positive),
                new CdmInputIndexer(channel, cdm.AllAnalogChannelsOnDevice, CdmVoltagePolarity.Negative)),
            SensorCalibrationModel sensor => new SensorCalibrationStepsFactory(sensor.FilterTime, sensor.TotalChannelsCount, channel, _communication, sensor.TypeSensor),
            _ => throw new NotSupportedException(_model.GetType().FullName)
        };
    }

    /// <summary>
    /// Passes the selected channel number to the step factories as an IInputIndexer.
    /// </summary>
    private sealed class ChannelIndexer : IInputIndexer
    {
        public ChannelIndexer(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
