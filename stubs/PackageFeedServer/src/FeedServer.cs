// Stand-in for a NuGet v2 package feed: answers, on 127.0.0.1, the OData calls that
// ContentUpdater makes (nuget/Search(), nuget/Packages(Id=,Version=)/Download and
// /api/v2/package/{id}/{version}) from a folder of .nupkg files, read again on each request.
namespace PackageFeedServer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;
    using NuGet.Packaging;
    using NuGet.Versioning;
    using UpdateServer;

    public class FeedServer : StaticFileServer
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static readonly Regex DownloadPath = new Regex(@"(?:/Packages\(Id='([^']+)',Version='([^']+)'\)/Download|/api/v2/package/([^/]+)/([^/]+))$", RegexOptions.IgnoreCase);

        /// <param name="folder">The folder of .nupkg files.</param>
        /// <param name="port">The port on 127.0.0.1; 0 takes a free one.</param>
        public FeedServer(string folder, int port = 0)
            : base(folder, port)
        {
        }

        protected override void Answer(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            var download = DownloadPath.Match(path);
            if (path.EndsWith("/nuget/Search()", StringComparison.OrdinalIgnoreCase))
            {
                // Only searchTerm is read, with its OData quotes trimmed; the other options that a
                // NuGet v2 feed applies, such as $filter, $orderby, $skip, $top and
                // includePrerelease, are ignored here, so every matching version, prerelease ones
                // included, comes back in one unpaged feed.
                var term = (context.Request.QueryString["searchTerm"] ?? string.Empty).Trim('\'');
                Send(context, Encoding.UTF8.GetBytes(Search(term).ToString()), "application/atom+xml;charset=utf-8");
            }
            else if (download.Success)
            {
                var id = download.Groups[1].Success ? download.Groups[1].Value : download.Groups[3].Value;
                var version = NuGetVersion.Parse(download.Groups[2].Success ? download.Groups[2].Value : download.Groups[4].Value);
                var file = Packages().FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase) && p.Version == version).File;
                if (file == null)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                Send(context, File.ReadAllBytes(file), "application/zip");
            }
            else
            {
                base.Answer(context);
            }
        }

        /// <summary>
        /// Every version of every package whose id, title, description or tags hold the term
        /// (ignoring case); an empty term finds all.
        /// </summary>
        private XDocument Search(string term)
        {
            // Each entry carries only Id, Version, NormalizedVersion, Title, Description and Tags,
            // where a NuGet v2 feed gives many more properties, among them IsLatestVersion,
            // Authors and DownloadCount.
            var entries = Packages()
                .Where(p => term.Length == 0 || new[] { p.Id, p.Nuspec.GetTitle(), p.Nuspec.GetDescription(), p.Nuspec.GetTags() }
                    .Any(text => text != null && text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase).ThenBy(p => p.Version)
                .Select(p => new XElement(Atom + "entry",
                    new XElement(Atom + "id", $"{Address}nuget/Packages(Id='{p.Id}',Version='{p.Version.ToNormalizedString()}')"),
                    new XElement(Atom + "title", new XAttribute("type", "text"), p.Id),
                    new XElement(Atom + "updated", Updated(p.File)),
                    new XElement(Atom + "content", new XAttribute("type", "application/zip"), new XAttribute("src", $"{Address}api/v2/package/{p.Id}/{p.Version.ToNormalizedString()}")),
                    new XElement(M + "properties",
                        new XElement(D + "Id", p.Id),
                        new XElement(D + "Version", p.Version.ToNormalizedString()),
                        new XElement(D + "NormalizedVersion", p.Version.ToNormalizedString()),
                        new XElement(D + "Title", p.Nuspec.GetTitle()),
                        new XElement(D + "Description", p.Nuspec.GetDescription()),
                        new XElement(D + "Tags", p.Nuspec.GetTags()))));

            return new XDocument(new XElement(Atom + "feed",
                new XAttribute(XNamespace.Xml + "base", Address + "nuget/"),
                new XAttribute(XNamespace.Xmlns + "d", D),
                new XAttribute(XNamespace.Xmlns + "m", M),
                new XElement(Atom + "title", new XAttribute("type", "text"), "Search"),
                new XElement(Atom + "id", Address + "nuget/Search"),
                new XElement(Atom + "updated", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc)),
                new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("title", "Search"), new XAttribute("href", "Search")),
                entries));
        }

        private (string File, string Id, NuGetVersion Version, NuspecReader Nuspec)[] Packages() =>
            Directory.GetFiles(Folder, "*.nupkg").Select(file =>
            {
                using var reader = new PackageArchiveReader(file);
                var nuspec = reader.NuspecReader;
                return (file, nuspec.GetId(), nuspec.GetVersion(), nuspec);
            }).ToArray();

        private static string Updated(string file) =>
            XmlConvert.ToString(File.GetLastWriteTimeUtc(file), XmlDateTimeSerializationMode.Utc);
    }
}
