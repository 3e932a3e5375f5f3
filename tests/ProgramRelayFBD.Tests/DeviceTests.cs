using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ionic.Zip;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void FirmwareVersionReadFromDeviceEqualsMapVersion()
        {
            var fromMap = FirmwareVersion.FromString("2.01.7");
            var fromDevice = FirmwareVersion.FromString("2.1.07\0\0\0", false);

            Assert.Equal(fromMap, fromDevice);
            Assert.NotEqual(fromMap, FirmwareVersion.FromString("2.1.8"));
            Assert.Equal(new Version(2, 1, 7), fromDevice.ToVersion());
        }

        [Fact]
        public void FirmwareVersionWithAsteriskIsOnlyAllowedFromMap()
        {
            var fromMap = FirmwareVersion.FromString("2.1.*");

            Assert.Throws<FirmwareVersionContainsAsteriskException>(() => fromMap.ToVersion());
            Assert.Throws<FormatException>(() => FirmwareVersion.FromString("2.1.*", false));
            Assert.Throws<FormatException>(() => FirmwareVersion.FromString("v2.1"));
            Assert.Throws<ArgumentNullException>(() => FirmwareVersion.FromString(null));
        }

        [Fact]
        public async Task SystemFilesAreLoadedFromThePackageOfTheDevice()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                WritePackage(Path.Combine(folder, "a.zip"), "PR-1", new byte[] { 1, 2, 3 });
                WritePackage(Path.Combine(folder, "b.zip"), "PR-2", new byte[] { 9 });
                var repository = new DeviceSystemFileRepository(new FolderPackets(), new Packages(folder));

                var files = new List<DeviceSystemFile>();
                await foreach (var file in repository.LoadByDevValue("pr-1"))
                    files.Add(file);

                var single = Assert.Single(files);
                Assert.Equal("config", single.Name);
                Assert.Equal((ushort)0xF100, single.AddressByModbus);
                Assert.Equal(new byte[] { 1, 2, 3 }, single.Data);
                Assert.Equal(0, await repository.CountByDevValue("PR-3"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task SystemFileMissingFromPackageIsReported()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                WritePackage(Path.Combine(folder, "a.zip"), "PR-1", null);
                var repository = new DeviceSystemFileRepository(new FolderPackets(), new Packages(folder));

                await Assert.ThrowsAsync<DeviceSystemFileNotFoundException>(() => repository.CountByDevValue("PR-1"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static void WritePackage(string fileName, string dev, byte[] systemFile)
        {
            using var description = new MemoryStream();
            DeviceDescriptionSerializer.CreateInstance().Serialize(description, new DeviceDescription { Dev = dev });
            using var zip = new ZipFile();
            zip.AddEntry(".tag", description.ToArray());
            zip.AddEntry("SystemFiles.json", Encoding.UTF8.GetBytes(
                "[{\"FileName\":\"config\",\"FilePath\":\"system/config.bin\",\"IdxModBus\":\"0xF100\"}]"));
            if (systemFile != null)
                zip.AddEntry("system/config.bin", systemFile);
            zip.Save(fileName);
        }

        private sealed class FolderPackets : IReadDevicePacketFileService
        {
            public IEnumerable<Stream> ReadFromDirectory(string directory)
            {
                return Directory.GetFiles(directory, "*.zip").Select(File.OpenRead);
            }
        }

        private sealed class Packages : IPackagePathProvider
        {
            private readonly string _folder;

            public Packages(string folder)
            {
                _folder = folder;
            }

            public string GetDevicePackagesPath() => _folder;

            public string GetModulePackagesPath() => _folder;

            public string GetUtilsPackagesPath() => _folder;
        }
    }
}
