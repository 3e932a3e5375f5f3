namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Получить настройки проекта.
    /// </summary>
    public class GetProjectSettingsCommand : CommandProcessor.Command
    {
    }
}
