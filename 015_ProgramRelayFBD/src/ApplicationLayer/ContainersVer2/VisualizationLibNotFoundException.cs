namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Библиотека визуализации, которую требует проект, не найдена.
/// </summary>
public class VisualizationLibNotFoundException : Exception
{
    public VisualizationLibNotFoundException(string message) : base(message)
    {
    }
}
