using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ContentUpdater.Configurations;
using Xunit;

namespace ContentUpdater.Tests
{
    public class NugetContentClientTests
    {
        /// <summary>
        /// Every id gets the pattern 1.* and the location plugins, the second list is left empty,
        /// and the client installs into the feed's content folder.
        /// </summary>
        private static IContentClient Client(TestFeed feed, string source, params string[] ids) =>
            ContentClientFactory.CreateClient(
                new ClientConfiguration(source, new List<string>(), ids.Select(id => new PackageConfig(id, "1.*", "plugins")).ToList()),
                new DirectoryInfo(feed.Content));

        /// <summary>A feed served by the stand-in (v2) or a folder read through the NuGet client (v3).</summary>
        private static TestFeed Feed(bool v3) => new TestFeed(v3 ? Path.Combine("v3", "feed") : "feed");

        /// <summary>
        /// The same feed gives a different kind of source per mode: a folder path with a trailing
        /// slash for v3, and the server address for v2.
        /// </summary>
        private static string Source(TestFeed feed, bool v3) => v3 ? feed.Folder + "/" : feed.Server.Address;

        [Fact]
        public async Task List_GivesTheHighestVersionThePatternAllows_AndByTag()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            feed.Pack("Alpha", "1.2.0");
            feed.Pack("Alpha", "2.0.0");
            feed.Pack("Beta", "1.0.0", "relay plugin");
            var client = Client(feed, feed.Server.Address, "Alpha");

            // Of Alpha's 1.0.0, 1.2.0 and 2.0.0, only the first two match 1.*, so one entry at
            // 1.2.0 is expected. Beta is not configured, but the tag search is expected to find it
            // because its tags "relay plugin" include "plugin".
            var listed = (await client.List()).Single();
            var tagged = await client.List(new[] { "plugin" });

            // The title comes from TestFeed.Pack, which sets it to the id followed by " title".
            Assert.Equal(("Alpha", "1.2.0", "Alpha title"), (listed.Id, listed.Version.ToString(), listed.Title));
            Assert.Equal(new[] { "Beta" }, tagged.Select(p => p.Id));
        }

        [Fact]
        public async Task Restore_InstallsWhatIsMissing_ThenNoUpdateIsRequired()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.1.0");
            var client = Client(feed, feed.Server.Address, "Alpha");
            // Nothing is installed yet, so an update counts as required.
            Assert.True(await client.IsUpdateRequired());
            Assert.Empty(await client.InstalledPackages());

            var result = await client.Restore();

            Assert.True(result.IsSuccess);
            // Pack stores content/readme.txt with the text "id version", and restore is expected
            // to place it under plugins/Alpha.
            Assert.Equal("Alpha 1.1.0", File.ReadAllText(Path.Combine(feed.Content, "plugins", "Alpha", "readme.txt")));
            Assert.Equal(new[] { "Alpha 1.1.0" }, (await client.InstalledPackages()).Select(p => p.Id + " " + p.Version));
            Assert.False(await client.IsUpdateRequired());
        }

        [Fact]
        public async Task IsUpdateRequired_SeesANewerVersionWithinThePattern()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            // The first client installs 1.0.0. The second client, built after 1.3.0 and 2.0.0 are
            // packed, shares the content folder and is expected to see that install.
            await Client(feed, feed.Server.Address, "Alpha").Restore();
            feed.Pack("Alpha", "1.3.0");
            feed.Pack("Alpha", "2.0.0");
            var client = Client(feed, feed.Server.Address, "Alpha");

            Assert.True(await client.IsUpdateRequired("Alpha"));
            // The expected target is 1.3.0 rather than 2.0.0, because 1.3.0 is the highest version
            // 1.* allows.
            Assert.Equal("1.3.0", (await client.IsUpdateRequiredToMaxValidVersion())["Alpha"]);
        }

        [Fact]
        public async Task UninstallPackage_RemovesItsFilesAndItFromTheInstalledList()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            var client = Client(feed, feed.Server.Address, "Alpha");
            await client.Restore();

            await client.UninstallPackage("Alpha");

            Assert.Empty(await client.InstalledPackages());
            Assert.False(Directory.Exists(Path.Combine(feed.Content, "plugins", "Alpha")));
            // After the uninstall Alpha is missing again, so an update is required once more.
            Assert.True(await client.IsUpdateRequired());
        }

        [Fact]
        public async Task Restore_ReportsAPackageThatCannotBeDownloaded_AndGoesOnWithTheRest()
        {
            using var feed = new TestFeed();
            var gone = feed.Pack("Alpha", "1.0.0");
            feed.Pack("Beta", "1.0.0");
            var client = Client(feed, feed.Server.Address, "Alpha", "Beta");
            Assert.True(await client.IsUpdateRequired());
            // Both packages were packed and checked. Deleting Alpha's .nupkg now leaves its
            // download as the step that is expected to fail, while Beta still installs.
            File.Delete(gone);

            var result = await client.Restore();

            Assert.False(result.IsSuccess);
            Assert.Equal(new[] { "Alpha" }, result.FailedPackages.Select(p => p.Id));
            Assert.Equal(new[] { "Beta" }, (await client.InstalledPackages()).Select(p => p.Id));
        }

        [Fact]
        public async Task UpdateSourceAddress_ListsFromTheNewFeed()
        {
            using var first = new TestFeed();
            using var second = new TestFeed();
            second.Pack("Alpha", "1.4.0");
            var client = Client(first, first.Server.Address, "Alpha");
            // The first feed has no packages, so nothing is listed.
            Assert.Empty(await client.List());

            client.UpdateSourceAddress(second.Server.Address);

            Assert.Equal("1.4.0", (await client.List()).Single().Version.ToString());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task UpdateSourceAddress_ChecksForUpdatesOnTheNewFeed(bool v3)
        {
            using var first = Feed(v3);
            using var second = Feed(v3);
            first.Pack("Alpha", "1.0.0");
            second.Pack("Alpha", "1.4.0");
            var client = Client(first, Source(first, v3), "Alpha");
            await client.Restore();
            // The installed 1.0.0 is the newest version on the first feed.
            Assert.False(await client.IsUpdateRequired());

            client.UpdateSourceAddress(Source(second, v3));

            // The second feed has 1.4.0, which is inside 1.*, so the same installed 1.0.0 now
            // needs an update.
            Assert.True(await client.IsUpdateRequired());
        }

        [Fact]
        public async Task V3Source_ChecksForUpdates_WhenAConfiguredPackageIsMissingFromTheFeed()
        {
            using var feed = Feed(true);
            feed.Pack("Alpha", "1.1.0");
            // Gone is configured but never packed. The update check is still expected to work and
            // to report only Alpha.
            var client = Client(feed, Source(feed, true), "Alpha", "Gone");

            Assert.True(await client.IsUpdateRequired());
            Assert.Equal(new[] { "Alpha" }, (await client.IsUpdateRequiredToMaxValidVersion()).Keys);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Restore_ReportsAConfiguredPackageMissingFromTheFeed_AndInstallsTheRest(bool v3)
        {
            using var feed = Feed(v3);
            feed.Pack("Alpha", "1.0.0");
            var client = Client(feed, Source(feed, v3), "Alpha", "Gone");

            // Both ids are asked for. Only Gone is expected to fail, and Alpha still installs.
            var result = await client.Restore(new[] { "Alpha", "Gone" });

            Assert.Equal(new[] { "Gone" }, result.FailedPackages.Select(p => p.Id));
            Assert.Equal(new[] { "Alpha" }, (await client.InstalledPackages()).Select(p => p.Id));
        }

        [Fact]
        public async Task CreateClient_ReadsAContentConfigFile()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            var path = Path.Combine(feed.Root, "Content.config");
            // The file gives the source, one tag and the same package entry that Client builds in
            // code.
            File.WriteAllText(path,
                "<ClientConfiguration><Source>" + feed.Server.Address + "</Source><Tags><Tag>plugin</Tag></Tags>" +
                "<Packages><Package><Id>Alpha</Id><Version>1.*</Version><InstallLocation>plugins</InstallLocation></Package></Packages></ClientConfiguration>");

            // This overload reads the configuration from a file and is awaited, unlike the one
            // Client uses, which takes a built configuration.
            var client = await ContentClientFactory.CreateClient(path, new DirectoryInfo(feed.Content));

            Assert.Equal(new[] { "plugin" }, client.Configuration.Tags);
            Assert.True((await client.Restore()).IsSuccess);
            Assert.True(File.Exists(Path.Combine(feed.Content, "plugins", "Alpha", "readme.txt")));
        }

        [Fact]
        public async Task V3Source_ListsAndRestoresThroughTheNuGetClient()
        {
            using var feed = new TestFeed(Path.Combine("v3", "feed"));
            feed.Pack("Alpha", "1.0.0");
            feed.Pack("Alpha", "1.5.0");
            feed.Pack("Beta", "1.0.0", "plugin");
            var client = Client(feed, feed.Folder + "/", "Alpha");

            Assert.Equal("1.5.0", (await client.List()).Single().Version.ToString());
            Assert.Equal(new[] { "Beta" }, (await client.List(new[] { "plugin" })).Select(p => p.Id));
            Assert.True((await client.Restore()).IsSuccess);
            Assert.Equal("Alpha 1.5.0", File.ReadAllText(Path.Combine(feed.Content, "plugins", "Alpha", "readme.txt")));
        }

        [Fact]
        public async Task V3Source_ListsAndChecksForUpdates_PastAPrereleaseOnTheFeed()
        {
            using var feed = Feed(true);
            feed.Pack("Alpha", "1.0.0");
            feed.Pack("Alpha", "1.1.0-beta");
            var client = Client(feed, Source(feed, true), "Alpha");

            Assert.Equal("1.0.0", (await client.List()).Single().Version.ToString());
            // 1.1.0-beta is packed, yet 1.0.0 is expected both in the list and as the update
            // target.
            Assert.Equal("1.0.0", (await client.IsUpdateRequiredToMaxValidVersion())["Alpha"]);
        }
    }
}
