namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface ISelectSimulationVariableService
{
    /// <summary>
    /// Вызывает окно выбора переменной и возвращает выбранную переменную.
    /// </summary>
    /// <param name="currentVariable">Текущая переменная</param>
    BaseVariableInfo SelectVariable(BaseVariableInfo currentVariable);
}
