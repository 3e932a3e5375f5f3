using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Обертка над коллекцией <see cref="NCommand"/>, которая позволяет удалить все добавленные через неё команды из заданной коллекции команд,
/// а так же корректно распорядиться временем жизни добавляемых команд.
/// </summary>
internal sealed class PanelCommandsAgent : IDisposable
{
    private readonly List<NCommand> _panelCommands;
    private bool _disposed;

    public PanelCommandsAgent()
    {
        _panelCommands = new List<NCommand>();
    }

    /// <summary>
    /// Заменяет команды, которые были добавлены через данную обертку в коллекции команд.
    /// </summary>
    /// <param name="commandCollection"> Коллекция команд.</param>
    /// <param name="commands"> Команды.</param>
    internal void ReplaceCommands(NCommandCollection commandCollection, IEnumerable<NCommand> commands)
    {
        // Commands added by an earlier call are removed from the collection and disposed first, so
        // repeated calls never leave duplicates behind.
        RemovePanelCommandsFromCollection(commandCollection);
        // The sequence is materialized once so the same instances go both into the tracking list
        // and into the collection.
        var commandsArray = commands.ToArray();
        _panelCommands.AddRange(commandsArray);
        commandCollection.AddRange(commandsArray);
    }

    private void RemovePanelCommandsFromCollection(NCommandCollection commandCollection)
    {
        if (_panelCommands.Count == 0)
        {
            return;
        }

        foreach (var command in _panelCommands)
        {
            commandCollection.Remove(command);
            // A command is disposed only after it has left the collection, so the panel never
            // holds a disposed command.
            command.Dispose();
        }
        _panelCommands.Clear();
    }

    /// <summary>
    /// Cleans up private resources.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Dispose releases the tracked commands but does not remove them from any collection;
        // removal happens only in ReplaceCommands.
        foreach (var command in _panelCommands)
        {
            command.Dispose();
        }

        _disposed = true;
    }
}
