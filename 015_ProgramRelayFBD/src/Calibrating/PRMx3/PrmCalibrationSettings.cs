using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PRMx3;

/// <summary>
/// Калибровка входов модуля PRM: границы и значения те же, что у входов прибора.
/// </summary>
public sealed class PRM3InputsSettings : AnalogInputsSettings
{
    public PRM3InputsSettings(int channelCount) : base(channelCount)
    {
    }
}

/// <summary>
/// Калибровка двух аналоговых выходов модуля PRM.
/// </summary>
public sealed class PRM3OutputsSettings : AnalogOutputsSettings
{
    public PRM3OutputsSettings() : base(2)
    {
    }
}

/// <summary>
/// Входы модуля PRM калибруются в одной точке, на максимуме сигнала: прямая идет через ноль.
/// </summary>
public sealed class PrmAnalogInputsModel : AnalogInputsModel
{
    public PrmAnalogInputsModel(CalibratingDataModel data, IPrmInputsCalibrationSettings settings) : base(data, settings)
    {
    }

    public override IEnumerable<MeasurementPointType> Points
    {
        get
        {
            yield return MeasurementPointType.Maximum;
        }
    }
}

/// <summary>
/// По менеджеру калибровки на каждый выбранный канал.
/// </summary>
public sealed class PrmInputsAgentFactory : IPrmInputsAgentFactory
{
    private readonly IPrmInputsCalibrationSettings _settings;

    public PrmInputsAgentFactory(IPrmInputsCalibrationSettings settings)
    {
        _settings = settings;
    }

    public IDictionary<int, PrmInputsCalibrationManager> CreateManagers(AnalogInputsModel model)
    {
        return model.Channels.ToDictionary(channel => channel, channel => new PrmInputsCalibrationManager(model, _settings, channel));
    }
}
