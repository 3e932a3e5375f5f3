namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Команда, которая выполняется по щелчку на гиперссылке в сообщении об ошибке. Ссылка
    /// сообщения содержит хеш-код команды.
    /// </summary>
    public abstract class HyperLinkCommand
    {
    }
}
