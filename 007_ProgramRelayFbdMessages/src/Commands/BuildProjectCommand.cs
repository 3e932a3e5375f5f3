using CommandProcessor;
using ProgramRelayFbd.Messages.Criteria;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Команда начала цикла сборки проекта
    /// </summary>
    public class BuildProjectCommand : Command
    {
    }
}
