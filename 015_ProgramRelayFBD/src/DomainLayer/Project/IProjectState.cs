namespace ProgramRelayFBD.DomainLayer.Project;

/// <summary>
/// Интерфейс состояния проекта
/// (описываемого схемой)
/// </summary>
public interface IProjectState
{
    /// <summary>
    /// Document of the current project state.
    /// </summary>
    DrawingDocument Document { get; }

    string GetTitle();
}
