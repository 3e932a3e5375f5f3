using System;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Writes the program of the project file into the device at the request of the pipe's client.
/// </summary>
public sealed class StoreProjectCommand : IPipeCommand
{
    private readonly string _fileName;
    private readonly Action<string, Action<string>> _store;

    public StoreProjectCommand(string fileName, Action<string, Action<string>> store)
    {
        _fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        _store = store ?? throw new ArgumentNullException(nameof(store));
    }

    public void Execute(Action<string> callback) => _store(_fileName, callback);
}
