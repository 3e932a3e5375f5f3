namespace ProgramRelayFBD.ApplicationLayer.Simulation;

/// <summary>
/// Dialogs asking for new simulation variable values; each returns false when the user declines and
/// newValue should be ignored.
/// </summary>
public interface IChangeSimulationVariableValueService
{
    /// <summary>
    /// Вызвает всплывающее окно с запросом нового значения переменной типа Uint.
    /// </summary>
    bool ChangeUintVariableValue(object oldValue, out object newValue);

    /// <summary>
    /// Вызвает всплывающее окно с запросом нового значения переменной типа Float.
    /// </summary>
    bool ChangeFloatVariableValue(object oldValue, out object newValue);

    /// <summary>
    /// Вызвает всплывающее окно с запросом нового значения в Uint.
    /// </summary>
    bool ChangeUintArrayValue(object[] oldValues, string[] elementNames, out object[] newValue);

    /// <summary>
    /// Вызвает всплывающее окно с запросом нового значения в Float.
    /// </summary>
    bool ChangeFloatArrayValue(object[] oldValues, string[] elementNames, out object[] newValue);

    /// <summary>
    /// Вызвает всплывающее окно с запросом нового значения в Boolean.
    /// </summary>
    bool ChangeBooleanArrayValue(object[] oldValues, string[] elementNames, out object[] newValue);
}
