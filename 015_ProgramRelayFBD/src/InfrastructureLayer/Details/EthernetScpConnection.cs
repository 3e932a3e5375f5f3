/*
 * Uploads a stream to a remote folder over SCP with SSH.NET, optionally reporting progress, and
 * converts failures into device-offline or SCP exceptions.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class EthernetScpConnection : IScpConnection
{
    public async Task WriteFile(string fileName, Stream fileStream, string targetFolder, string host, int port, string username, string password, CancellationToken cancellationToken, Action<long> onUploading = null)
    {
        bool wasConnectionSuccessful = false;
        ScpClient client = null;
        EventHandler<ScpUploadEventArgs> uploadingHandler = delegate(object sender, ScpUploadEventArgs e)
        {
            onUploading(e.Uploaded);
        };
        try
        {
            client = new ScpClient(host, port, username, password);
            // A cancelled token here surfaces through the general catch as ScpException.
            await client.ConnectAsync(cancellationToken);
            wasConnectionSuccessful = true;
            if (onUploading != null)
            {
                client.Uploading += uploadingHandler;
            }

            // The token only stops the upload from starting; once Upload runs, it completes or
            // fails on its own.
            await Task.Run(delegate
            {
                // For example, folder /tmp and name a.bin give /tmp/a.bin.
                client.Upload(fileStream, targetFolder + "/" + fileName);
            }, cancellationToken);
            if (onUploading != null)
            {
                client.Uploading -= uploadingHandler;
            }
        }
        catch (Exception ex) when (ex is SocketException || ex is SshConnectionException || ex is SshAuthenticationException || ex is ProxyException)
        {
            // Socket, SSH connection, authentication and proxy failures mean the device is
            // unreachable; the general clause below does not catch this rethrow.
            throw new DeviceOfflineException(ex.Message, ex);
        }
        catch (Exception ex)
        {
            throw new ScpException(ex.Message, ex);
        }
        finally
        {
            // Disconnect only after a successful connect; Dispose whenever the client was
            // constructed.
            if (wasConnectionSuccessful)
            {
                client.Disconnect();
            }

            client?.Dispose();
        }
    }
}
