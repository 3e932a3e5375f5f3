using System;
using System.IO;
using System.Threading.Tasks;
using Jalmenex.Updater;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;

/// <summary>
/// Downloads a file of the online base over HTTP and hands its stream to the reader.
/// </summary>
internal sealed class ReadFileFromServerService : IReadFileFromServerService
{
    public async Task<TResult> Read<TResult>(string fileName, string baseAddress, Func<Stream, Task<TResult>> readFromStream)
    {
        using var stream = await LoaderOfUpdates.OpenFileAsync(baseAddress, fileName);
        return await readFromStream(stream);
    }

    public async Task Read(string fileName, string baseAddress, Func<Stream, Task> readFromStream)
    {
        using var stream = await LoaderOfUpdates.OpenFileAsync(baseAddress, fileName);
        await readFromStream(stream);
    }
}
