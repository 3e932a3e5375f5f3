/*
 * Declares a read contract in two overloads that both take a file name, a base address and a
 * caller callback that consumes the Stream. One overload's callback yields a TResult and the other
 * yields nothing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IReadFileFromServerService
{
    Task<TResult> Read<TResult>(
        string fileName,
        string baseAddress,
        Func<Stream, Task<TResult>> readFromStream);

    Task Read(
        string fileName,
        string baseAddress,
        Func<Stream, Task> readFromStream);
}
