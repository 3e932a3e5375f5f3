namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Пользователь отказался продолжать операцию, например смену целевого прибора.
/// </summary>
public class OperationAbortedException : Exception
{
    public OperationAbortedException()
    {
    }
}
