/*
 * Downloads macro files by name through the updater and saves each one to a temporary file. The
 * file's path is cached, so a repeated request is answered without downloading again. The
 * name-to-path dictionary and the usage-ordered list are shared state, and both are changed on the
 * synchronization context captured at construction, where callbacks also run. When a temporary
 * file cannot be created, the least recently used cached file is evicted to make room. Dispose
 * deletes every cached file, and any later request throws.
 */
namespace ProgramRelayFBD
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Jalmenex.Updater;

    internal sealed class OnlineMacroesProxy : IDisposable
    {
        public event EventHandler FileLoading;

        /// <summary>
        /// On a cache hit, callback runs immediately on the calling thread. Otherwise it runs on
        /// the captured context after the download is written to disk. callbackError is handed to
        /// LoadFileAsync unchanged.
        /// </summary>
        internal void GetLocalFileName(string path, string fileName, Action<string> callback, Action<Exception> callbackError)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("OnlineMacroesProxy", Properties.Resources.OnlineMacroWasDisposed);
            }

            string macroFileName;
            if (_macroFileNames.TryGetValue(fileName, out macroFileName))
            {
                // A hit moves the path to the end of the list, so index 0 is always the least
                // recently used entry. For example, requesting b in [a, b, c] gives [a, c, b].
                var index = _queueMacroFileNames.IndexOf(macroFileName);
                var front = _queueMacroFileNames[index];
                _queueMacroFileNames.RemoveAt(index);
                _queueMacroFileNames.Add(front);

                callback(macroFileName);
                return;
            }

            LoaderOfUpdates.LoadFileAsync(path, fileName,
                stream =>
                {
                    var handler = FileLoading;
                    if (handler != null)
                    {
                        // The event is raised on the captured context rather than on the download
                        // thread.
                        _syncContext.Post(a => handler(this, EventArgs.Empty), null);
                    }

                    macroFileName = GetTemporaryFileName();
                    try
                    {
                        // The whole stream is buffered in memory so the temporary file is written
                        // in a single call.
                        var buffer = new byte[4096];

                        using (Stream input = new BufferedStream(stream))
                        using (Stream ms = new MemoryStream())
                        {
                            int readed;
                            while ((readed = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ms.Write(buffer, 0, readed);
                            }

                            // Writing should not wait since current extraction should fail in case of failure.
                            File.WriteAllBytes(macroFileName, ((MemoryStream)ms).ToArray());
                        }

                        // Both collections are changed only on the posted context, and a file that
                        // a parallel download of the same name already added is kept instead.
                        _syncContext.Post(a =>
                        {
                            if (_disposed)
                            {
                                // The proxy was disposed during the download, so the file is not kept.
                                File.Delete(macroFileName);
                                return;
                            }

                            // File name in case of success
                            string cachedFileName;
                            if (_macroFileNames.TryGetValue(fileName, out cachedFileName))
                            {
                                File.Delete(macroFileName);
                                callback(cachedFileName);
                                return;
                            }
                            _macroFileNames.Add(fileName, macroFileName);
                            _queueMacroFileNames.Add(macroFileName);
                            callback(macroFileName);
                        } , null);
                    }
                    catch (Exception)
                    {
                        // Clearing in case of failure
                        if (!string.IsNullOrEmpty(macroFileName))
                        {
                            File.Delete(macroFileName);
                        }
                        // The partial file is removed first, and then the exception propagates out
                        // of the download lambda.
                        throw;
                    }
                },
                callbackError);
        }

        /// <summary>
        /// If creation throws IOException and the cache is not empty, the oldest cached file is
        /// deleted and creation is retried once. A second failure propagates to the caller.
        /// </summary>
        private string GetTemporaryFileName()
        {
            try
            {
                return Path.GetTempFileName();
            }
            catch (IOException)
            {
                // Actually it is not possible to create more than 65535 temporary files.
                if (_queueMacroFileNames.Count == 0)
                {
                    throw;
                }
            }

            // There are too many temporary files. Deleting the earliest
            // The collections are changed on the creating thread's context.
            _syncContext.Send(a =>
            {
                // Send blocks the download thread until the eviction has run on the captured
                // context.
                var resultFileName = _queueMacroFileNames[0];
                File.Delete(resultFileName);
                _queueMacroFileNames.RemoveAt(0);
                // The dictionary is keyed by requested name, so the evicted path has to be found
                // by its value.
                var kvp = _macroFileNames.FirstOrDefault(item => string.Equals(item.Value, resultFileName, StringComparison.Ordinal));
                _macroFileNames.Remove(kvp.Key);
            }, null);

            return Path.GetTempFileName();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The list holds the same paths as the dictionary values, because both are added to
            // and removed from together.
            foreach (var tempFile in _queueMacroFileNames)
            {
                File.Delete(tempFile);
            }

            // Posted download completions check this flag and delete their new file instead of
            // caching it.
            _disposed = true;
        }

        /// <summary>
        /// Maps each requested file name to its temporary path.
        /// </summary>
        private readonly Dictionary<string, string> _macroFileNames = new Dictionary<string, string>();
        /// <summary>
        /// Holds the same paths ordered from least to most recently used.
        /// </summary>
        private readonly List<string> _queueMacroFileNames = new List<string>();

        /// <summary>
        /// This is captured at construction, and Post and Send are called on it, so the proxy must
        /// be created on a thread that has a context.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        private bool _disposed;
    }
}
