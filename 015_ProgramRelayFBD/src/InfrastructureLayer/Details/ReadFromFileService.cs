/*
 * Opens a file read-only, with sharing that still lets others read it, and hands the stream to a
 * callback. The stream is disposed once the callback, or its awaited task, finishes.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <inheritdoc cref="IReadFromFileService" />
internal sealed class ReadFromFileService : IReadFromFileService
{
    /// <summary>
    /// FileOptions.Asynchronous is used so awaited reads in the callback run as true async I/O.
    /// </summary>
    public async Task ReadAsync(string fileName, Func<Stream, Task> readFromStream)
    {
        using FileStream stream = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);

        await readFromStream(stream);
    }

    public async Task<TResult> ReadAsync<TResult>(string fileName, Func<Stream, Task<TResult>> readFromStream)
    {
        using FileStream stream = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);
        return await readFromStream(stream);
    }

    /// <summary>
    /// The synchronous version opens the file without the async option.
    /// </summary>
    public TResult Read<TResult>(string fileName, Func<Stream, TResult> readFromStream)
    {
        using FileStream stream = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.None);
        return readFromStream(stream);
    }
}
