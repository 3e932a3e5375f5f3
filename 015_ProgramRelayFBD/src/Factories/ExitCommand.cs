using System;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Closes the program at the request of the pipe's client.
/// </summary>
public sealed class ExitCommand : IPipeCommand
{
    private readonly Action<Action<string>> _exit;

    public ExitCommand(Action<Action<string>> exit)
    {
        _exit = exit ?? throw new ArgumentNullException(nameof(exit));
    }

    public void Execute(Action<string> callback) => _exit(callback);
}
