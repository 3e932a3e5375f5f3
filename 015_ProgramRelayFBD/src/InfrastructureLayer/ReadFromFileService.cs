using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer;

/// <summary>
/// Предоставляет доступ к файлу, содержащему файл прошивки, на время, пока будет выполняться указанное действие.
/// </summary>
internal sealed class ReadFromFileService : IReadFromFileService
{
    /// <inheritdoc />
    public async Task Read(string fileName, Func<FileStream, Task> action)
    {
        // Opened before the try, so a failure to open throws without reaching the action.
        var stream = File.OpenRead(fileName);

        try
        {
            // The stream is disposed only after the action's task completes, so the action must
            // finish all reads within that task.
            await action(stream);
        }
        finally
        {
            stream.Dispose();
        }
    }

    /// <inheritdoc />
    public async Task<TResult> Read<TResult>(string fileName, Func<FileStream, Task<TResult>> action)
    {
        var stream = File.OpenRead(fileName);

        try
        {
            return await action(stream);
        }
        finally
        {
            stream.Dispose();
        }
    }
}
