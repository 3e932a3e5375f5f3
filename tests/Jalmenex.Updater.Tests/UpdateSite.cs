using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UpdateServer;

namespace Jalmenex.Updater.Tests
{
    /// <summary>
    /// A temporary server folder served by the update-server stand-in, the program's folder and a
    /// download folder.
    /// </summary>
    public sealed class UpdateSite : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "UpdaterTests", Guid.NewGuid().ToString("N"));

        public UpdateSite()
        {
            Directory.CreateDirectory(ServerFolder);
            Directory.CreateDirectory(ProgramFolder);
            Server = new StaticFileServer(ServerFolder);
            Server.Start();
        }

        public string ServerFolder => Path.Combine(_root, "server");

        public string ProgramFolder => Path.Combine(_root, "program");

        public string DownloadFolder => Path.Combine(_root, "download");

        public StaticFileServer Server { get; }

        public static string Md5(string text) =>
            BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);

        public static string Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(_root, true);
        }
    }

    /// <summary>
    /// Queues what is posted to it, as a window's message loop does, until the test runs it.
    /// </summary>
    public sealed class QueueContext : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        /// <summary>Runs what was posted until <paramref name="done"/> holds, nothing comes for a while or half a minute has passed.</summary>
        public void RunUntil(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!done() && DateTime.UtcNow < end && _queue.TryTake(out var item, TimeSpan.FromSeconds(10)))
            {
                item.Callback(item.State);
            }
        }

        public void RunPosted()
        {
            while (_queue.TryTake(out var item))
            {
                item.Callback(item.State);
            }
        }
    }
}
