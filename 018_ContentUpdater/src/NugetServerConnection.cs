/*
 * Talks to a NuGet server over its OData Atom endpoints, creating a new HttpClient for each call
 * and resolving relative queries against the current server address. A search reads the Atom XML
 * through ParseResponseMessage into Package objects and groups their versions by id. A download
 * tries an OData path, then a v2 path, and returns the body stream.
 */
namespace ContentUpdater
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    
    internal class NugetServerConnection : IServerConnection
    {
        private string _serverAddress;

        /// <summary>
        /// The first two templates have no leading '/', so they resolve against the base address up
        /// to its last '/'. The v2 template starts with '/', so it resolves from the host root.
        /// </summary>
        private const string _searchTemplateString = @"nuget/Search()?$orderby=Id&searchTerm='{0}'&targetFramework=''&includePrerelease=false&$skip=0&semVerLevel=2.0.0";
        private const string _downloadTemplateString = @"nuget/Packages(Id='{0}',Version='{1}')/Download";
        private const string _downloadTemplateStringV2 = @"/api/v2/package/{0}/{1}";

        public NugetServerConnection(string serverAddress)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
                throw new ArgumentNullException(nameof(serverAddress));
            _serverAddress = serverAddress;
        }

        public void UpdateServerAddress(string address)
            => _serverAddress = address;

        public async Task<Dictionary<Package, IEnumerable<Version>>> GetServerPackagesByTerm(string searchTerm)
        {
            using var client = new HttpClient { BaseAddress = new Uri(_serverAddress) };
            // Single quotes are doubled to fit an OData string literal (o'neil becomes o''neil),
            // and the result is then percent-escaped. A null term searches for ''.
            HttpResponseMessage response = await client.GetAsync(string.Format(_searchTemplateString, Uri.EscapeDataString((searchTerm ?? string.Empty).Replace("'", "''"))));
            response.EnsureSuccessStatusCode();
            
            var packages = await ParseResponseMessage(response);
            // GroupBy relies on Package.Equals, so each key is a distinct id and version pair.
            // Each key maps to the versions of every entry with the same id: entries A 1.0 and A
            // 2.0 give two keys, each mapped to [1.0, 2.0].
            return packages
                .GroupBy(p => p)
                .ToDictionary(g => g.Key, g => packages.Where(p => p.Id == g.Key.Id).Select(p => p.Version));
        }

        /// <exception cref="Exception">package not found.</exception>
        public async Task<Stream> DownloadPackage(string id, Version version)
        {
            var downloadQueury = string.Format(_downloadTemplateString, id, version.ToString());

            using var client = new HttpClient { BaseAddress = new Uri(_serverAddress) };
            HttpResponseMessage response = await client.GetAsync(downloadQueury);
            
            // Fallback to v2 download URL
            if (!response.IsSuccessStatusCode)
            {
                // Only an unsuccessful second request throws, and the exception carries that
                // response's reason phrase.
                downloadQueury = string.Format(_downloadTemplateStringV2, id, version.ToString());
                response = await client.GetAsync(downloadQueury);
                if (!response.IsSuccessStatusCode)
                    throw new Exception(response.ReasonPhrase);
            }
            
            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// The Package mapping is deferred, so each entry's version is parsed only when the result
        /// is enumerated.
        /// </summary>
        internal static async Task<IEnumerable<Package>> ParseResponseMessage(HttpResponseMessage response)
            => await response.Content
            .ReadAsStreamAsync()
            .ContinueWith(t =>
            {
                var stream = t.Result;

                var serializer = new XmlSerializer(typeof(Feed));
                var feed = (Feed?)serializer.Deserialize(stream);

                if (feed!.entry == null)
                    return Enumerable.Empty<Package>();
                
                return feed.entry.Select(e => new Package(e));
            });
    }
}
