/*
 * Turns a scheme-less path such as host/path into a full URL by probing the host over plain and
 * secure HTTP at the same time, and remembers per host which scheme answered. GetAvailableAddress
 * drives the flow. It takes the host part via GetBaseAddress and checks the shared concurrent
 * cache. On a cache miss it races two IsAddressAvailable probes, and every URL it returns is built
 * by BuildUrl.
 */
using System.Collections.Concurrent;
using System.Net.Http;

namespace ProgramRelayFBD.DomainLayer.Behaviors;

public class AvailableAddressProvider
{
    private readonly HttpClient _client = new HttpClient();
    private readonly ConcurrentDictionary<string, string> _addressCache = new ConcurrentDictionary<string, string>();
    private const string HttpProtocol = "http";
    private const string HttpsProtocol = "https";

    public async Task<string> GetAvailableAddress(string relativePath)
    {
        if (relativePath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
            relativePath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            return relativePath; // Return as is if it's an absolute address
        }

        // For "example.com/api/x" the key is "example.com", so both probes hit the host root
        // rather than the full path.
        string baseAddress = GetBaseAddress(relativePath);

        if (_addressCache.TryGetValue(baseAddress, out var cachedProtocol))
        {
            return BuildUrl(cachedProtocol, relativePath);
        }

        var httpTask = IsAddressAvailable(BuildUrl(HttpProtocol, baseAddress));
        var httpsTask = IsAddressAvailable(BuildUrl(HttpsProtocol, baseAddress));

        var completedTask = await Task.WhenAny(httpTask, httpsTask);
        // The scheme whose probe finishes first is taken, whichever it is; a quick failure is
        // handled below by waiting on the slower probe.
        var protocol = completedTask == httpTask ? HttpProtocol : HttpsProtocol;

        if (!completedTask.Result)
        {
            // The other probe is awaited only when the first one to finish reported failure.
            if (!await (completedTask == httpTask ? httpsTask : httpTask))
            {
                // This fallback is not cached, so later calls for the same host probe again.
                return BuildUrl(HttpProtocol, relativePath); // Fallback to default if both fail
            }

            var otherProtocol = protocol == HttpProtocol ? HttpsProtocol : HttpProtocol;
            _addressCache[baseAddress] = otherProtocol;
            return BuildUrl(otherProtocol, relativePath);
        }

        _addressCache[baseAddress] = protocol; // Cache successful protocol
        return BuildUrl(protocol, relativePath);
    }

    private static string GetBaseAddress(string relativePath)
    {
        int slashIndex = relativePath.IndexOf('/');
        return slashIndex >= 0 ? relativePath.Substring(0, slashIndex) : relativePath;
    }

    private static string BuildUrl(string protocol, string path)
    {
        return $"{protocol}://{path}";
    }

    private async Task<bool> IsAddressAvailable(string url)
    {
        try
        {
            var response = await _client.GetAsync(url);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            // Any thrown error, such as a failed connection, counts as unavailable instead of
            // propagating to the caller.
            return false;
        }
    }
}
