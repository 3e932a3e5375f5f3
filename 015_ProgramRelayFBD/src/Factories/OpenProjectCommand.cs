using System;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Opens and compiles the project file at the request of the pipe's client.
/// </summary>
public sealed class OpenProjectCommand : IPipeCommand
{
    private readonly string _fileName;
    private readonly Action<string, Action<string>> _open;

    public OpenProjectCommand(string fileName, Action<string, Action<string>> open)
    {
        _fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        _open = open ?? throw new ArgumentNullException(nameof(open));
    }

    public void Execute(Action<string> callback) => _open(_fileName, callback);
}
