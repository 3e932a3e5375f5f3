/*
 * Reads a named file through a stream callback supplied by the caller, in three forms: awaited
 * with no result, awaited with a result, or synchronous with a result.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IReadFromFileService
{
    Task ReadAsync(string fileName, Func<Stream, Task> readFromStream);
    /// <summary>
    /// TResult is whatever the callback's task yields, and it passes through to the caller.
    /// </summary>
    Task<TResult> ReadAsync<TResult>(string fileName, Func<Stream, Task<TResult>> readFromStream);
    TResult Read<TResult>(string fileName, Func<Stream, TResult> readFromStream);
}
