/*
 * Sets up a throwaway package feed for the ContentUpdater tests: a unique folder under the system
 * temp path holds a feed folder, served by a started FeedServer, and a content folder for
 * installs. Pack builds a small .nupkg with one content file whose text is the id and version, and
 * returns its path. Dispose stops the server and then deletes the whole tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NuGet.Packaging;
using NuGet.Versioning;
using PackageFeedServer;

namespace ContentUpdater.Tests
{
    /// <summary>A temporary folder of packages served by the feed stand-in, and a content folder.</summary>
    public sealed class TestFeed : IDisposable
    {
        public TestFeed(string feedFolderName = "feed")
        {
            // A new GUID for each instance keeps tests, and the two feeds some tests use, from
            // sharing a folder.
            Root = Path.Combine(Path.GetTempPath(), "ContentUpdaterTests", Guid.NewGuid().ToString("N"));
            Folder = Path.Combine(Root, feedFolderName);
            Content = Path.Combine(Root, "content");
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory(Content);
            Server = new FeedServer(Folder);
            Server.Start();
        }

        public string Root { get; }

        public string Folder { get; }

        public string Content { get; }

        public FeedServer Server { get; }

        public string Pack(string id, string version, string tags = "", string file = "readme.txt")
        {
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Title = id + " title", Description = id + " " + version };
            builder.Authors.Add("tests");
            // Tags are split on spaces with empty entries dropped, so the default empty string
            // adds no tag.
            builder.Tags.AddRange(tags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(Encoding.UTF8.GetBytes(id + " " + version))) { TargetPath = "content/" + file });
            var path = Path.Combine(Folder, $"{id}.{version}.nupkg");
            using (var stream = File.Create(path))
            {
                builder.Save(stream);
            }

            return path;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
