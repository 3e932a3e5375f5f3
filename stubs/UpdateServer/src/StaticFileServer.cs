// Stand-in for the program's update server: serves the files of one folder (config.cfg and the
// files it lists) over HTTP on 127.0.0.1.
namespace UpdateServer
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    public class StaticFileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="folder">The folder whose files are served.</param>
        /// <param name="port">The port on 127.0.0.1; 0 takes a free one.</param>
        public StaticFileServer(string folder, int port = 0)
        {
            Folder = Path.GetFullPath(folder);
            Port = port != 0 ? port : FreePort();
            Address = $"http://127.0.0.1:{Port}/";
            _listener.Prefixes.Add(Address);
        }

        public string Folder { get; }

        public int Port { get; }

        /// <summary>The server's base address, ending with a slash.</summary>
        public string Address { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() => _listener.Close();

        /// <summary>Answers one request; a file missing from the folder gets 404.</summary>
        protected virtual void Answer(HttpListenerContext context)
        {
            var file = Path.GetFullPath(Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (file.StartsWith(Folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file))
            {
                Send(context, File.ReadAllBytes(file), "application/octet-stream");
            }
            else
            {
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
            }
        }

        protected static void Send(HttpListenerContext context, byte[] body, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                _ = Task.Run(() =>
                {
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception e)
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        Console.Error.WriteLine(e);
                    }
                    finally
                    {
                        context.Response.Close();
                    }
                });
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
