/*
 * Turns the calibration of one input channel into an ordered sequence of actions, each paired with
 * a message to show and the channel number. The sequence writes the sensor type first, then runs
 * one measuring step per reference point, then writes the fitted gain and offset. All steps share
 * a dictionary of measured raw values, so they must run in the order they are yielded.
 * CalibrationMeasurmentStep writes the channel filter once and waits the filter time before each
 * read.
 */
using ProgramRelayFBD.Calibrating;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;

/// <summary>
/// Шаги калибровки одного канала: шаг с сообщением ждет действия пользователя, шаг без сообщения
/// выполняется сразу.
/// </summary>
internal abstract class CalibrationStepsFactory
{
    protected readonly Parameter _filterParameter;
    protected readonly IParametersCommunication _communication;
    protected readonly int _channel;

    protected CalibrationStepsFactory(float filterTime, int channelsCount, int channel, IParametersCommunication communication)
    {
        // Channel is zero-based, so with 4 channels only 0 to 3 pass.
        if (channel < 0 || channel >= channelsCount)
            throw new ArgumentOutOfRangeException(nameof(channel));
        _channel = channel;
        _communication = communication ?? throw new ArgumentNullException(nameof(communication));
        // The filter time is kept as the value of the channel's filter parameter, which the
        // measurement later writes to the device and parses as seconds.
        _filterParameter = CalibrationParameters.FilterTime(channel).WithValue(filterTime);
    }

    /// <summary>
    /// Шаблон сообщения о незаписанном параметре: номер канала с единицы и ошибка прибора.
    /// </summary>
    protected abstract string ErrorMessageTemplate { get; }

    public abstract IEnumerable<(Action step, string message, int channel)> CreateSteps(int channel, List<float> userInput, IInputIndexer indexer);

    /// <summary>
    /// Returns the write as an action, so nothing is sent until the step runs.
    /// </summary>
    protected Action WriteInputSensorType(int type) => () => _communication.Write(CalibrationParameters.SensorType(_channel).WithValue(type));

    protected Action WriteAnalogSensorMode(int mode) => () => _communication.Write(CalibrationParameters.SensorMode(_channel).WithValue(mode));

    /// <summary>
    /// Измеряет и кладет сырое значение под номером точки.
    /// </summary>
    protected static Action Measure(CalibrationMeasurmentStep step, Dictionary<int, float> measured, int point) => () => measured[point] = step.Measure();
}

/// <summary>
/// Калибровка входа с датчиком напряжения, тока или сопротивления: вход измеряется в каждой точке,
/// и по точкам пишутся коэффициенты прямой.
/// </summary>
internal sealed class SensorCalibrationStepsFactory : CalibrationStepsFactory
{
    private readonly EnumTypeSensor _typeSensor;

    public SensorCalibrationStepsFactory(float filterTime, int channelsCount, int channel, IParametersCommunication communication, EnumTypeSensor typeSensor)
        : base(filterTime, channelsCount, channel, communication)
    {
        _typeSensor = typeSensor;
    }

    protected override string ErrorMessageTemplate => Properties.Resources.String367;

    public override IEnumerable<(Action step, string message, int channel)> CreateSteps(int channel, List<float> userInput, IInputIndexer indexer)
    {
        // The measurer and the dictionary are created when enumeration starts, so each enumeration
        // has its own state.
        var measureStep = new CalibrationMeasurmentStep(_filterParameter, indexer, _communication);
        var measured = new Dictionary<int, float>();
        yield return (WriteInputSensorType((int)_typeSensor), string.Empty, channel);
        // Point i is stored under key i, the same index as its reference value in userInput.
        for (var i = 0; i < userInput.Count; i++)
            yield return (Measure(measureStep, measured, i), string.Format("Подайте на вход {0} эталонный сигнал {1} и нажмите «Далее»", channel + 1, userInput[i]), channel);
        yield return (WriteCoefficients, string.Empty, channel);

        void WriteCoefficients()
        {
            // Pairs each measured raw value with its reference, in point order. For example, raw
            // readings 0.1 and 9.9 against references 0 and 10 give the fit (0.1, 0) and (9.9,
            // 10).
            var line = CalibrationParameters.FitLine(measured.OrderBy(item => item.Key).Select(item => ((double)item.Value, (double)userInput[item.Key])).ToList());
            foreach (var parameter in new[] { CalibrationParameters.InputGain(channel).WithValue(line.Gain), CalibrationParameters.InputOffset(channel).WithValue(line.Offset) })
            {
                // Gain is written before offset, and the offset is not written if the gain write
                // fails. A failed write throws with the channel counted from one and the device
                // error.
                if (!_communication.OpenAndWrite(parameter))
                    throw new InvalidOperationException(string.Format(ErrorMessageTemplate, channel + 1, parameter.Error));
            }
        }
    }
}

/// <summary>
/// Измерение входа: фильтр канала пишется перед первым измерением, затем каждое измерение ждет
/// время фильтра и читает сырое значение по индексу измерителя.
/// </summary>
internal sealed class CalibrationMeasurmentStep
{
    private readonly Parameter _filterParameter;
    private readonly IInputIndexer _indexer;
    private readonly IParametersCommunication _communication;
    private bool _filterWritten;

    public CalibrationMeasurmentStep(Parameter filterParameter, IInputIndexer indexer, IParametersCommunication communication)
    {
        _filterParameter = filterParameter;
        _indexer = indexer;
        _communication = communication;
    }

    public float Measure()
    {
        // The filter goes to the device only on the first measurement of this instance.
        if (!_filterWritten)
        {
            _communication.Write(_filterParameter);
            _filterWritten = true;
        }

        // Blocks the thread for the filter time, parsed with the invariant culture; for example, a
        // value of "1" waits 1 second.
        Thread.Sleep(TimeSpan.FromSeconds(float.Parse(_filterParameter.Value, System.Globalization.CultureInfo.InvariantCulture)));
        return _communication.ReadFloat(CalibrationParameters.RawInput(_indexer.Index));
    }
}
