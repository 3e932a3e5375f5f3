namespace ProgramRelayFBD.Interfaces;

/// <summary>
/// Узел настроек, который переносит сделанное пользователем в модель, когда окно настроек
/// закрывается.
/// </summary>
public interface ICommitUserChanges
{
    void Commit();
}
