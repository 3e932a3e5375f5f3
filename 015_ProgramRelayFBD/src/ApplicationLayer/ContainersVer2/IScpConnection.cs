/*
 * Uploads a stream to a target folder asynchronously. Host, port and credentials are given on
 * every call, so the interface holds no connection state.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IScpConnection
{
    /// <summary>
    /// onUploading defaults to null, so callers may leave it out; when given, it receives long
    /// values.
    /// </summary>
    Task WriteFile(string fileName, Stream fileStream, string targetFolder, string host,
        int port, string username, string password, CancellationToken cancellationToken,
        Action<long> onUploading = null);
}
