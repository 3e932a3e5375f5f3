/*
 * Downloads files through LoaderOfUpdates, keeps each one as a temp file and hands that copy out
 * again when the same address is requested later. Callers get the local name through a callback
 * posted to a SynchronizationContext, and the public methods wrap this as awaitable tasks. New
 * cache entries are also recorded inside that posted callback. When no temp file can be created,
 * the least recently used copy is evicted. Dispose deletes the cached files, and requests made
 * after it throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Jalmenex.Updater;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD;

/// <summary>
/// Caches downloaded component files as local temp files, keyed by the file's address (the
/// folder's address and the file name, combined as the download combines them), so the lists of
/// all categories, each named config.xml, are told apart; _localFileNames is ordered least
/// recently used first.
/// </summary>
public sealed class ComponentManagerOnlineProxy : IComponentManagerOnlineProxy, IDisposable
{
    private readonly Dictionary<string, string> _proxyFileNames;
    private readonly List<string> _localFileNames;
    private bool _disposed;

    public ComponentManagerOnlineProxy()
    {
        _proxyFileNames = new Dictionary<string, string>();
        _localFileNames = new List<string>();
    }

    public Task CreateTempLocalFileCopy(string path, string fileName, Action<string> callback)
    {
        // Wraps the action as a function that returns null, so both overloads share one path.
        return CreateTempLocalFileCopy<object>(path, fileName, localFileName =>
        {
            callback(localFileName);
            return null;
        });
    }

    /// <summary>
    /// The copy is cached as GetLocalFileName caches it; the function gets its name on the
    /// caller's synchronization context, and its result or exception completes the task.
    /// </summary>
    public async Task<T> CreateTempLocalFileCopy<T>(string path, string fileName, Func<string, T> func)
    {
        // Bridges the callback to await: the task completes once func has run on the context, and
        // any exception from func is rethrown by the final await.
        var result = new TaskCompletionSource<T>();
        // With no current context, a plain SynchronizationContext is used, and its Post runs the
        // callback on the thread pool.
        await GetLocalFileName(path, fileName, localFileName =>
        {
            try
            {
                result.SetResult(func(localFileName));
            }
            catch (Exception exception)
            {
                result.SetException(exception);
            }
        }, result.SetException, SynchronizationContext.Current ?? new SynchronizationContext());
        return await result.Task;
    }

    internal async Task GetLocalFileName(
        string path,
        string fileName,
        Action<string> callback,
        Action<Exception> callbackError,
        SynchronizationContext context
    )
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(ComponentManagerOnlineProxy), Properties.Resources.ComponentManagerOnlineProxyDisposed);
        }

        var address = Path.Combine(path, fileName);

        if (_proxyFileNames.TryGetValue(address, out string localFileName))
        {
            // On a cache hit the entry moves to the end of the list as most recently used; for
            // example [a, b, c] becomes [a, c, b] when b is requested.
            var lastIndex = _localFileNames.IndexOf(localFileName);
            var name = _localFileNames[lastIndex];
            _localFileNames.RemoveAt(lastIndex);
            _localFileNames.Add(name);

            context.Post(_ => callback(localFileName), null);

            return;
        }

        using var stream = await LoaderOfUpdates.OpenFileAsync(path, fileName);

        localFileName = GenerateTempFileName();

        try
        {
            using var memory = new MemoryStream();

            await stream.CopyToAsync(memory);

            // The whole file is buffered in memory and then written on the thread pool.
            await Task.Run(() => File.WriteAllBytes(localFileName, memory.ToArray()));

            context.Post(_ =>
            {
                // If another download has already registered this address, the existing mapping is
                // kept.
                if (!_proxyFileNames.ContainsKey(address))
                {
                    _proxyFileNames.Add(address, localFileName);
                }

                if (_localFileNames.IndexOf(localFileName) < 0)
                {
                    _localFileNames.Add(localFileName);
                }

                callback(localFileName);
            }
            , null);
        }
        catch (Exception)
        {
            // GetTempFileName leaves an empty file behind, so that file is deleted before the
            // exception is rethrown.
            if (!string.IsNullOrEmpty(localFileName))
            {
                File.Delete(localFileName);
            }
            throw;
        }
    }

    /// <summary>
    /// On an IOException from GetTempFileName, deletes and forgets the oldest cached copy, then
    /// tries once more; a second failure propagates.
    /// </summary>
    private string GenerateTempFileName()
    {
        try
        {
            return Path.GetTempFileName();
        }
        catch (IOException)
        {
            if (_localFileNames.Count == 0)
            {
                throw;
            }
        }

        string localFileName = _localFileNames[0];

        File.Delete(localFileName);
        _localFileNames.RemoveAt(0);

        // If no entry matches, the default pair has a null Key and nothing is removed.
        var item = _proxyFileNames.FirstOrDefault(item => string.Equals(item.Value, localFileName, StringComparison.InvariantCultureIgnoreCase));
        if (item.Key != null)
        {
            _proxyFileNames.Remove(item.Key);
        }

        return Path.GetTempFileName();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        foreach (string localFileName in _localFileNames)
        {
            File.Delete(localFileName);
        }

        _disposed = true;
    }
}
