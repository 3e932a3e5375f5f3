/*
 * Exercises LoaderOfUpdates against a local file server and temporary folders from UpdateSite.
 * AnalyzeConfigFile parses config text given directly, and LoadConfigFile fetches it from the
 * server. ExistUpdates compares the parsed entries with the program folder, Run downloads, checks
 * and installs, and UpdateConfig writes the config back from the folder. Run's completion comes
 * through AllTasksCompleted, so tests that wait for it build the loader under a QueueContext and
 * pump that queue with RunUntil. Error checks compare against message strings such as String3 or
 * String6 exactly as the loader reports them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Jalmenex.Updater.Tests
{
    public class LoaderOfUpdatesTests
    {
        /// <summary>
        /// Records each text the loader hands over during Run, in order, so a test can count the
        /// progress updates.
        /// </summary>
        private sealed class Host : IHost
        {
            public List<string> Texts { get; } = new List<string>();

            public void SetText(string text) => Texts.Add(text);
        }

        /// <summary>
        /// Each call gives a fresh UTF-8 stream positioned at its start, ready for
        /// AnalyzeConfigFile.
        /// </summary>
        private static Stream Config(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        /// <summary>A loader made on the window's thread, which it posts its progress to.</summary>
        private static LoaderOfUpdates Loader(UpdateSite site, SynchronizationContext window)
        {
            // The window context is current only while the constructor runs. Restoring the
            // previous one afterwards keeps the test's own awaits from being posted to a
            // QueueContext that nobody pumps until RunUntil.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(window);
            var loader = new LoaderOfUpdates(site.Server.Address, site.DownloadFolder);
            SynchronizationContext.SetSynchronizationContext(previous);
            return loader;
        }

        [Fact]
        public async Task AnalyzeConfigFile_ReadsEachFileLine_AndGivesThePostExecutableOnes()
        {
            // A null address is enough here because the config text is handed in directly and
            // nothing is downloaded.
            var loader = new LoaderOfUpdates(null);

            // Each line is "File: name hash [flags]" followed by optional "; Key: value" pairs.
            // Only the first entry carries PostExecutable; the second has no flag, and the third
            // is a disabled Delete.
            await loader.AnalyzeConfigFile(Config(
                "File: Setup.exe ABC PostExecutable; CommandArguments: /silent; Version: 2.1.0.5;\r\n" +
                "File: plugin.dll DEF\r\n" +
                "File: old.dll 0 Delete; Disabled: true\r\n"));

            // Single fails if the plain or deleted entries were returned as well, so this also
            // checks that they are filtered out.
            var setup = loader.GetExecutableParameters().Single();
            Assert.Equal(("Setup.exe", "ABC", Flags.PostExecutable, "/silent", "2.1.0.5"),
                (setup.Name, setup.Hash, setup.Flags, setup.CommandArguments, setup.Version));
        }

        [Fact]
        public async Task AnalyzeConfigFile_KeepsTheColonsOfAValue()
        {
            var loader = new LoaderOfUpdates(null);

            // The value holds two more colons, so key and value must be split only at the first
            // colon after the key.
            await loader.AnalyzeConfigFile(Config("File: Setup.exe ABC PostExecutable; CommandArguments: /log:C:\\update.log"));

            Assert.Equal("/log:C:\\update.log", loader.GetExecutableParameters().Single().CommandArguments);
        }

        /// <summary>
        /// The three lines break different rules: a line that does not start with File, an entry
        /// given CommandArguments without the PostExecutable flag the earlier tests use, and a File
        /// key with nothing after it.
        /// </summary>
        [Theory]
        [InlineData("Version: 1.0", "String9")]
        [InlineData("File: a.exe 0; CommandArguments: /x", "String10")]
        [InlineData("File:", "String7")]
        public async Task AnalyzeConfigFile_RefusesAMalformedLine(string line, string message)
        {
            // The message is compared exactly, so each case shows which check refused the line.
            var error = await Assert.ThrowsAsync<UpdaterException>(() => new LoaderOfUpdates(null).AnalyzeConfigFile(Config(line)));

            Assert.Equal(message, error.Message);
        }

        [Fact]
        public async Task ExistUpdates_ComparesTheLocalFilesWithTheServerConfig()
        {
            using var site = new UpdateSite();
            // The server lists a.txt with the MD5 of "new", and gone.dll as Delete with hash 0.
            // The local a.txt holds "new", so its hash matches.
            UpdateSite.Write(Path.Combine(site.ServerFolder, Constants.ConfigFileName), $"File: a.txt {UpdateSite.Md5("new")}\nFile: gone.dll 0 Delete");
            var local = UpdateSite.Write(Path.Combine(site.ProgramFolder, "a.txt"), "new");
            var loader = new LoaderOfUpdates(site.Server.Address, site.DownloadFolder);

            await loader.LoadConfigFile(Constants.ConfigFileName);
            // Taken before the file changes: the matching a.txt and the Delete entry for an absent
            // gone.dll together give no update.
            var upToDate = loader.ExistUpdates(site.ProgramFolder);
            // With "old" as content the MD5 no longer matches, so the second call must hash the
            // file again and find an update.
            File.WriteAllText(local, "old");

            Assert.False(upToDate);
            Assert.True(loader.ExistUpdates(site.ProgramFolder));
            // The disabled a.txt entry counts as no update even though its hash 0 does not match
            // the file.
            await loader.AnalyzeConfigFile(Config("File: a.txt 0; Disabled: true"));
            Assert.False(loader.ExistUpdates(site.ProgramFolder));
        }

        [Fact]
        public async Task ExistUpdates_FindsNoneForAFileWhoseHashTheConfigGivesInLowerCase()
        {
            using var site = new UpdateSite();
            UpdateSite.Write(Path.Combine(site.ProgramFolder, "a.txt"), "new");
            var loader = new LoaderOfUpdates(null);

            // UpdateSite.Md5 gives upper-case hex from BitConverter. The lower-case form must
            // still match, so the comparison ignores case.
            await loader.AnalyzeConfigFile(Config($"File: a.txt {UpdateSite.Md5("new").ToLowerInvariant()}"));

            Assert.False(loader.ExistUpdates(site.ProgramFolder));
        }

        [Fact]
        public async Task Run_MovesVerifiedFilesIn_DeletesAndDownloadsAgainAFileWhoseMd5DoesNotMatch()
        {
            using var site = new UpdateSite();
            // a.txt and sub/b.txt are listed with the hashes of "a2" and "b2", and c.txt as
            // Delete. The server then serves "broken" for b.txt, so only that download fails its
            // MD5 check.
            UpdateSite.Write(Path.Combine(site.ServerFolder, Constants.ConfigFileName),
                $"File: a.txt {UpdateSite.Md5("a2")}\nFile: sub/b.txt {UpdateSite.Md5("b2")}\nFile: c.txt 0 Delete\n");
            UpdateSite.Write(Path.Combine(site.ServerFolder, "a.txt"), "a2");
            var served = UpdateSite.Write(Path.Combine(site.ServerFolder, "sub", "b.txt"), "broken");
            UpdateSite.Write(Path.Combine(site.ProgramFolder, "a.txt"), "a1");
            var b = UpdateSite.Write(Path.Combine(site.ProgramFolder, "sub", "b.txt"), "b1");
            var c = UpdateSite.Write(Path.Combine(site.ProgramFolder, "c.txt"), "c");
            // The loader is built under the queue context, so its completion event arrives only
            // when the test pumps the queue.
            var window = new QueueContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(window);
            var loader = new LoaderOfUpdates(site.Server.Address, site.DownloadFolder);
            SynchronizationContext.SetSynchronizationContext(previous);
            IList<Parameter> completed = null;
            loader.AllTasksCompleted += (s, e) => completed = e.List;
            var host = new Host();
            await loader.LoadConfigFile(Constants.ConfigFileName);

            // Run returns while b.txt is still pending. By then a.txt has been replaced and c.txt
            // deleted, but b.txt keeps "b1" because the broken download was not moved in.
            await loader.Run(site.ProgramFolder, host);

            Assert.Equal("a2", File.ReadAllText(Path.Combine(site.ProgramFolder, "a.txt")));
            Assert.False(File.Exists(c));
            Assert.Equal("b1", File.ReadAllText(b));
            // Serving the right content now lets the repeated download of b.txt pass its check.
            // The queue is then pumped until AllTasksCompleted has set the list.
            File.WriteAllText(served, "b2");
            window.RunUntil(() => completed != null);
            Assert.Equal("b2", File.ReadAllText(b));
            // The completed parameters keep the config's order and carry no Error once b.txt
            // succeeds.
            Assert.Equal(new[] { "a.txt", "sub/b.txt", "c.txt" }, completed.Select(p => p.Name));
            Assert.All(completed, p => Assert.Null(p.Error));
            Assert.Equal(3, host.Texts.Count);
        }

        [Fact]
        public async Task Run_InstallsAFileMissingFromTheProgramFolder()
        {
            using var site = new UpdateSite();
            UpdateSite.Write(Path.Combine(site.ServerFolder, Constants.ConfigFileName),
                $"File: n.txt {UpdateSite.Md5("n")}\nFile: plugins/p.txt {UpdateSite.Md5("p")}\n");
            UpdateSite.Write(Path.Combine(site.ServerFolder, "n.txt"), "n");
            UpdateSite.Write(Path.Combine(site.ServerFolder, "plugins", "p.txt"), "p");
            var window = new QueueContext();
            var loader = Loader(site, window);
            IList<Parameter> completed = null;
            loader.AllTasksCompleted += (s, e) => completed = e.List;
            await loader.LoadConfigFile(Constants.ConfigFileName);

            // A listed file that is absent from the program folder counts as an update.
            Assert.True(loader.ExistUpdates(site.ProgramFolder));
            await loader.Run(site.ProgramFolder, new Host());
            window.RunUntil(() => completed != null);

            Assert.Equal(new[] { "n.txt", "plugins/p.txt" }, completed.Select(p => p.Name));
            Assert.Equal("n", File.ReadAllText(Path.Combine(site.ProgramFolder, "n.txt")));
            // plugins/p.txt goes into a subfolder the program folder did not have before Run.
            Assert.Equal("p", File.ReadAllText(Path.Combine(site.ProgramFolder, "plugins", "p.txt")));
        }

        [Fact]
        public async Task Run_EndsWithTheDownloadError_OfAFileMissingOnTheServer()
        {
            using var site = new UpdateSite();
            UpdateSite.Write(Path.Combine(site.ServerFolder, Constants.ConfigFileName), $"File: gone.txt {UpdateSite.Md5("gone")}\n");
            var window = new QueueContext();
            var loader = Loader(site, window);
            IList<Parameter> completed = null;
            loader.AllTasksCompleted += (s, e) => completed = e.List;
            await loader.LoadConfigFile(Constants.ConfigFileName);

            await loader.Run(site.ProgramFolder, new Host());
            window.RunUntil(() => completed != null);

            // The download error starts with String3 and a newline, followed by further detail.
            // Nothing is written to the program folder.
            Assert.StartsWith("String3" + Environment.NewLine, Assert.Single(completed).Error);
            Assert.False(File.Exists(Path.Combine(site.ProgramFolder, "gone.txt")));
        }

        [Fact]
        public async Task Run_EndsWithTheMd5Error_OfAFileServedBroken_AndLeavesTheInstalledOne()
        {
            using var site = new UpdateSite();
            UpdateSite.Write(Path.Combine(site.ServerFolder, Constants.ConfigFileName), $"File: a.txt {UpdateSite.Md5("a2")}\n");
            UpdateSite.Write(Path.Combine(site.ServerFolder, "a.txt"), "broken");
            var installed = UpdateSite.Write(Path.Combine(site.ProgramFolder, "a.txt"), "a1");
            var window = new QueueContext();
            var loader = Loader(site, window);
            IList<Parameter> completed = null;
            loader.AllTasksCompleted += (s, e) => completed = e.List;
            await loader.LoadConfigFile(Constants.ConfigFileName);

            await loader.Run(site.ProgramFolder, new Host());
            window.RunUntil(() => completed != null);

            // Here the content never becomes right, so the single parameter ends with String6 and
            // the installed "a1" is left untouched.
            Assert.Equal("String6", Assert.Single(completed).Error);
            Assert.Equal("a1", File.ReadAllText(installed));
        }

        [Fact]
        public async Task UpdateConfig_WritesTheHashAndVersionOfTheProgramFolder_WhichThenNeedNoUpdate()
        {
            using var site = new UpdateSite();
            // The loader's own assembly gives a real file with a version, and it is copied into
            // the program folder as Updater.dll.
            var assembly = typeof(LoaderOfUpdates).Assembly;
            var local = Path.Combine(site.ProgramFolder, "Updater.dll");
            File.Copy(assembly.Location, local);
            var loader = new LoaderOfUpdates(null);
            // Neither hash 0 nor Version 0.0 matches the file, so UpdateConfig must replace both
            // while keeping the flag and the arguments.
            await loader.AnalyzeConfigFile(Config("File: Updater.dll 0 PostExecutable; CommandArguments: /s; Version: 0.0"));

            var config = loader.UpdateConfig(site.ProgramFolder);

            // Each entry is written back in the parsed line's layout and ends with
            // Environment.NewLine. The version comes from the assembly name.
            Assert.Equal($"File: Updater.dll {Hash.ComputeMD5Checksum(local)} PostExecutable; CommandArguments: /s; Version: {assembly.GetName().Version}{Environment.NewLine}", config);
            // Parsing the written text again must leave the folder needing no update, which shows
            // the output round-trips.
            await loader.AnalyzeConfigFile(Config(config));
            Assert.False(loader.ExistUpdates(site.ProgramFolder));
        }

        [Fact]
        public async Task UpdateConfig_WritesTheHashOfAFileThatIsNoAssembly()
        {
            using var site = new UpdateSite();
            var local = UpdateSite.Write(Path.Combine(site.ProgramFolder, "a.txt"), "a");
            var loader = new LoaderOfUpdates(null);
            await loader.AnalyzeConfigFile(Config("File: a.txt 0"));

            // A file that is not an assembly gets only its hash, with no Version key added.
            Assert.Equal($"File: a.txt {Hash.ComputeMD5Checksum(local)}{Environment.NewLine}", loader.UpdateConfig(site.ProgramFolder));
        }

        [Fact]
        public async Task CallbackDownloads_HandTheServedFileOrTheError()
        {
            using var site = new UpdateSite();
            UpdateSite.Write(Path.Combine(site.ServerFolder, "macro.fbm"), "macro");
            var loader = new LoaderOfUpdates(site.Server.Address);
            var read = new TaskCompletionSource<string>();
            var failed = new TaskCompletionSource<Exception>();

            // The Begin/End pair follows the asynchronous programming model. EndOpenFile yields
            // the served file as a stream, which the using block disposes.
            using (var stream = loader.EndOpenFile(loader.BeginOpenFile("macro.fbm", null, null)))
            {
                Assert.Equal("macro", new StreamReader(stream).ReadToEnd());
            }

            // LoadFileAsync reports through one of two callbacks rather than a returned task, so
            // TaskCompletionSources turn each outcome into something to await.
            LoaderOfUpdates.LoadFileAsync(site.Server.Address, "macro.fbm", s => read.SetResult(new StreamReader(s).ReadToEnd()), e => read.SetException(e));
            // A missing file must reach the error callback, not the stream one, as a WebException
            // whose message is String1.
            LoaderOfUpdates.LoadFileAsync(site.Server.Address, "missing.fbm", s => failed.SetResult(null), e => failed.SetResult(e));
            Assert.Equal("macro", await read.Task);
            Assert.Equal("String1", Assert.IsType<WebException>(await failed.Task).Message);
        }
    }
}
