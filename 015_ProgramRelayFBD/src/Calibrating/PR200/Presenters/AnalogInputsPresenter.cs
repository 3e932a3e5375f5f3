/*
 * Backs the input setup page with string fields that reach the shared AnalogInputsModel only
 * through Apply, after Validate has parsed and range-checked them. Changing TypeSensor resets the
 * model to that type's defaults, refills the strings and raises TypeSensorChanged so the page can
 * redraw. Preparing the device and restoring it both go through managers that the agent factory
 * builds from the model. A cancelled restore also clears the measured readings.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters;

/// <summary>
/// Страница настройки калибровки входов: значения вводятся строками и попадают в модель только в
/// <see cref="Apply"/>, который проверяет их по границам настроек.
/// </summary>
public sealed class AnalogInputsPresenter : IAnalogInputsPresenter
{
    private readonly AnalogInputsModel _inputsModel;
    private readonly CalibratingDataModel _model;
    private readonly IPrmInputsCalibrationSettings _settings;
    private readonly IPrmInputsAgentFactory _agentFactory;

    public AnalogInputsPresenter(AnalogInputsModel inputsModel, CalibratingDataModel model, IPrmInputsCalibrationSettings settings)
    {
        _inputsModel = inputsModel;
        _model = model;
        _settings = settings;
        _agentFactory = new PRMx3.PrmInputsAgentFactory(settings);
        // Filling the strings here means the page finds them ready when it first shows the model.
        ResetModel();
    }

    public string MaxSignal { get; set; }

    public string MidSignal { get; set; }

    public string MinSignal { get; set; }

    public string TimeFilter { get; set; }

    public string AdditionalResistorValue { get; set; }

    public EnumTypeSensor TypeSensor
    {
        get => _inputsModel.TypeSensor;
        set
        {
            // Returns early when the type is unchanged, so reselecting the current type keeps the
            // entered values and the readings.
            if (_inputsModel.TypeSensor == value)
                return;
            _inputsModel.TypeSensor = value;
            // The reset runs before the event is raised, so handlers already see the new type's
            // defaults in the string fields.
            ResetModel();
            TypeSensorChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public int[] Channels
    {
        get => _inputsModel.Channels;
        // A null selection is stored as an empty array, so Validate's Length check still works and
        // reports that no input is chosen.
        set => _inputsModel.Channels = value ?? new int[0];
    }

    public int AnalogueInputCount => _settings.MaxChannelNumber;

    /// <summary>
    /// Both flags come from the model's Points. With the default three points both are true, and a
    /// Points list without a point disables that field and its check.
    /// </summary>
    public bool MeasuringMidPointEnabled => _inputsModel.Points.Contains(MeasurementPointType.Middle);

    public bool MeasuringMinPointEnabled => _inputsModel.Points.Contains(MeasurementPointType.Minimum);

    public string Error { get; private set; }

    public Tuple<double, double> MinMaxFilterValues => Tuple.Create(_settings.MinFilter, _settings.MaxFilter);

    public bool IsAdditionalResistorRequired => TypeSensor == EnumTypeSensor.Resistance;

    public event EventHandler TypeSensorChanged;

    public void PrepareToCalibrating(Device device)
    {
        // A fresh set of managers is created on each call from the model as it stands, so the
        // channels chosen in Apply are the ones prepared.
        foreach (var manager in _agentFactory.CreateManagers(_inputsModel).Values)
            manager.Prepare(device);
    }

    /// <summary>
    /// Возвращает выбранным входам прежние настройки; после отмены измеренное забывается.
    /// </summary>
    public void RestoreDeviceParameters(Device device, bool isCanceled)
    {
        foreach (var manager in _agentFactory.CreateManagers(_inputsModel).Values)
            manager.Restore(device);
        // Only a cancelled run forgets the readings. A normal finish keeps them.
        if (isCanceled)
            _inputsModel.Measured.Clear();
    }

    public IEnumerable<Parameter> GetParameterGroup(string name)
    {
        return _model.Parameters[name];
    }

    /// <summary>
    /// Reads only the settings' defaults for the given type, in Points order, and does not touch
    /// the model. For example, Current gives [4, 12, 20].
    /// </summary>
    public IList<double> GetPointValues(EnumTypeSensor typeSensor)
    {
        var group = _settings.InputCalibrationPointsDefaultValues(typeSensor);
        return _inputsModel.Points.Select(point => group[point]).ToList();
    }

    public string GetCurrentUnit()
    {
        return TypeSensor switch
        {
            EnumTypeSensor.Current => "мА",
            EnumTypeSensor.Resistance => Resources.OhmUnit,
            _ => Resources.VoltUnit
        };
    }

    public IEnumerable<NListBoxItem> GetTypeSensorItems()
    {
        return CreateTypeSensorItems();
    }

    internal static IEnumerable<NListBoxItem> CreateTypeSensorItems()
    {
        // The item text is the enum field's Description attribute, or the field name when it has
        // none. The Tag holds the enum value.
        return Enum.GetValues(typeof(EnumTypeSensor)).Cast<EnumTypeSensor>()
            .Select(type => new NListBoxItem(type, typeof(EnumTypeSensor).GetField(type.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? type.ToString()));
    }

    /// <summary>
    /// Проверяет введенное и переносит в модель; при ошибке <see cref="Error"/> ее называет, а
    /// модель не меняется.
    /// </summary>
    public void Apply()
    {
        Error = Validate(out var min, out var mid, out var max, out var filter, out var resistor);
        // When Validate reports an error, the method returns before any write, so the model keeps
        // its previous values.
        if (Error != null)
            return;

        _inputsModel.Signals = new CalibrationValueGroup(min, mid, max);
        _inputsModel.TimeFilter = filter;
        _inputsModel.AdditionalResistor = resistor;
        // Readings taken against the old reference values are dropped, so they are never paired
        // with the new ones.
        _inputsModel.Measured.Clear();
    }

    public void ResetModel()
    {
        _inputsModel.Reset();
        // Formatting uses the invariant culture so that TryParse, which also uses it, reads the
        // same text back.
        MinSignal = Format(_inputsModel.Signals.Min);
        MidSignal = Format(_inputsModel.Signals.Mid);
        MaxSignal = Format(_inputsModel.Signals.Max);
        TimeFilter = Format(_inputsModel.TimeFilter);
        AdditionalResistorValue = Format(_inputsModel.AdditionalResistor);
        Error = null;
    }

    private string Validate(out double min, out double mid, out double max, out double filter, out double resistor)
    {
        var top = _settings.MaxValue(TypeSensor);
        // Out values must be set before any early return. Points whose field is disabled stay at
        // 0.
        mid = min = resistor = 0;
        filter = 0;
        if (!TryParse(MaxSignal, 0, top, out max))
            return string.Format("Максимальное значение сигнала должно быть от 0 до {0} {1}", top, GetCurrentUnit());
        if (MeasuringMidPointEnabled && !TryParse(MidSignal, 0, top, out mid))
            return string.Format("Среднее значение сигнала должно быть от 0 до {0} {1}", top, GetCurrentUnit());
        // The minimum must be strictly below the maximum. For voltage, a minimum of 5 with a
        // maximum of 5 fails here.
        if (MeasuringMinPointEnabled && (!TryParse(MinSignal, 0, top, out min) || min >= max))
            return string.Format("Минимальное значение сигнала должно быть от 0 до {0} {1} и меньше максимального", top, GetCurrentUnit());
        if (!TryParse(TimeFilter, _settings.MinFilter, _settings.MaxFilter, out filter))
            return string.Format("Фильтр должен быть от {0} до {1} с", _settings.MinFilter, _settings.MaxFilter);
        if (IsAdditionalResistorRequired && !TryParse(AdditionalResistorValue, _settings.AdditionalResistorMinValue, _settings.AdditionalResistorMaxValue, out resistor))
            return string.Format("Доп. резистор должен быть от {0} до {1} {2}", _settings.AdditionalResistorMinValue, _settings.AdditionalResistorMaxValue, Resources.OhmUnit);
        // The channel check comes last, so a bad field is reported before an empty selection.
        if (Channels.Length == 0)
            return "Не выбран ни один вход";
        return null;
    }

    private static bool TryParse(string text, double min, double max, out double value)
    {
        // Commas become dots, so "0,5" and "0.5" both read as 0.5. Both bounds are inclusive, and
        // null text fails to parse.
        return double.TryParse((text ?? string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
               && value >= min && value <= max;
    }

    private static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);
}
