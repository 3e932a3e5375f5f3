namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;

/// <summary>
/// Объект отвечающий за обработку значения на панели "Просмотр
/// переменных"
/// </summary>
internal interface IVariableValueFormatter
{
    /// <summary>
    /// Обрабатывает входящее значение
    /// </summary>
    public string FormatValue(string value);
}
