/*
 * Holds the state behind choosing what to calibrate: a list of models, the selected one, one
 * ChannelPresenter per channel of that model, and the filter text. The voltage, current and
 * resistance sensor models are always offered; a device whose description reports DATConducting
 * calibration also gets the models from CdmCalibrationModelsFactory. Selecting a model resets the
 * channels and the filter text to that model's values. CreateCalibrationPointsSettings validates
 * the filter and the channel choice, writes them into the selected model and returns the page for
 * the reference points.
 */
using System.Globalization;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.Presenters;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Выбор датчика, каналов и фильтра. Прибор с калибровкой проводимости калибрует и проводимость.
/// </summary>
internal sealed class CalibrationTypeSelectionPresenter : ICalibrationTypeSelectionPresenter
{
    private readonly Device _device;
    private readonly List<ICalibrationModel> _models;
    private ICalibrationModel _selectedModel;
    private List<ChannelPresenter> _channels = new();

    public CalibrationTypeSelectionPresenter(Device device, DeviceDescription description)
    {
        _device = device;
        var count = description.GetAnalogInputCount();
        // Each sensor model gets the device's analog input count.
        _models = new[] { EnumTypeSensor.Voltage, EnumTypeSensor.Current, EnumTypeSensor.Resistance }
            .Select(type => (ICalibrationModel)new SensorCalibrationModel(type, count))
            .ToList();
        if (description.TypeCalibration == TypeCalibration.DATConducting)
            _models.AddRange(CdmCalibrationModelsFactory.CreateModels(count, count));
        // Goes through the setter, so the channel list and the filter text are filled before the
        // page reads them.
        SelectedModel = _models[0];
    }

    public ICalibrationModel SelectedModel
    {
        get => _selectedModel;
        set
        {
            _selectedModel = value;
            // The new presenters start unchecked, so switching models drops any earlier checks.
            _channels = Enumerable.Range(0, value.TotalChannelsCount).Select(index => new ChannelPresenter(index)).ToList();
            // The invariant culture writes a point as the decimal separator, for example 0.5.
            FilterValue = value.FilterTime.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Первый отмеченный канал, -1, если не отмечен ни один; заданный канал остается
    /// единственным отмеченным.
    /// </summary>
    public int SelectedChannel
    {
        // Channels are in index order, so this is the lowest checked index.
        get => _channels.FirstOrDefault(channel => channel.IsSelected)?.Index ?? -1;
        set
        {
            // A value that matches no index, such as -1, clears every check.
            foreach (var channel in _channels)
                channel.IsSelected = channel.Index == value;
        }
    }

    public IEnumerable<ICalibrationModel> PossbileModels => _models;

    public int MaxChannels => _selectedModel.TotalChannelsCount;

    public string FilterValue { get; set; }

    public IEnumerable<ChannelPresenter> ChannelPresenters => _channels;

    public string Error => this[nameof(FilterValue)];

    public string this[string columnName]
    {
        get
        {
            // Only FilterValue is validated; any other name gets null, meaning no error.
            if (columnName != nameof(FilterValue))
                return null;
            return TryGetFilter(out _)
                ? null
                : string.Format(CultureInfo.InvariantCulture, "Фильтр должен быть от {0} до {1} с", _selectedModel.FilterMinValue, _selectedModel.FilterMaxValue);
        }
    }

    /// <summary>
    /// Переносит выбор в модель; без канала или с неверным фильтром не продолжает.
    /// </summary>
    public IWizardPage CreateCalibrationPointsSettings()
    {
        if (!TryGetFilter(out var filter))
            throw new InvalidOperationException(Error);
        // Indices are taken in list order, which is ascending.
        var selected = _channels.Where(channel => channel.IsSelected).Select(channel => channel.Index).ToList();
        if (selected.Count == 0)
            throw new InvalidOperationException("Не выбран ни один вход");
        // The model is changed only after both checks pass, so a rejected choice leaves it as it
        // was.
        _selectedModel.SelectedChannels = selected;
        _selectedModel.FilterTime = filter;
        return new CalibrationPointsSettingsPage(new CalibrationPointsSettingsPresenter(_selectedModel, _device));
    }

    private bool TryGetFilter(out float filter)
    {
        // Commas become points, so "1,5" parses as 1.5, which is accepted only within the model's
        // inclusive minimum and maximum. Null text is treated as empty and fails, as does any text
        // that does not parse.
        return float.TryParse((FilterValue ?? string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out filter)
               && filter >= _selectedModel.FilterMinValue && filter <= _selectedModel.FilterMaxValue;
    }
}
