/*
 * Checks how SourceData.GetFileFirmware picks a firmware file from a version folder. One .fw file
 * is returned as a readable stream, two such files make it throw, and a version without a folder
 * gives null. The tests create real folders beside the program, and Dispose removes them.
 */
using System;
using System.IO;
using Jalmenex.ExternalData;
using Xunit;

namespace Jalmenex.ExternalData.Tests
{
    public class FirmwareFinderTests : IDisposable
    {
        // The finder looks in the folder BaseFirmwares/<version in hex> beside the program.
        private static string VersionFolder(ushort version) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseFirmwares", version.ToString("X"));

        /// <summary>
        /// Each test that writes files has its own version, so each writes its own folder. The
        /// folder name is the hex form, for example 0x7A1 gives 7A1.
        /// </summary>
        private const ushort OneFileVersion = 0x7A1;
        private const ushort TwoFilesVersion = 0x7A2;

        public void Dispose()
        {
            // Only existing folders are deleted, because the null-result test creates none and a
            // failed test may stop before creating one.
            foreach (var version in new[] { OneFileVersion, TwoFilesVersion })
            {
                if (Directory.Exists(VersionFolder(version)))
                    Directory.Delete(VersionFolder(version), true);
            }
        }

        [Fact]
        public void GetFileFirmware_ReturnsTheFirmwareFileOfTheVersionFolder()
        {
            Directory.CreateDirectory(VersionFolder(OneFileVersion));
            File.WriteAllBytes(Path.Combine(VersionFolder(OneFileVersion), "relay.fw"), new byte[] { 1, 2, 3 });
            // The text file sits beside the firmware file to show that other files in the folder
            // do not count.
            File.WriteAllText(Path.Combine(VersionFolder(OneFileVersion), "readme.txt"), "not firmware");

            // Both streams are disposed by the using blocks, which releases the firmware file
            // before Dispose deletes the folder.
            using (var firmware = new SourceData().GetFileFirmware(OneFileVersion))
            using (var copy = new MemoryStream())
            {
                firmware.CopyTo(copy);
                Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
            }
        }

        [Fact]
        public void GetFileFirmware_FailsWhereTheFolderHoldsTwoFirmwareFiles()
        {
            Directory.CreateDirectory(VersionFolder(TwoFilesVersion));
            File.WriteAllBytes(Path.Combine(VersionFolder(TwoFilesVersion), "a.fw"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(VersionFolder(TwoFilesVersion), "b.fw"), new byte[] { 2 });

            // Two .fw files make the choice ambiguous, so GetFileFirmware throws
            // InvalidOperationException instead of picking one.
            Assert.Throws<InvalidOperationException>(() => new SourceData().GetFileFirmware(TwoFilesVersion));
        }

        [Fact]
        public void GetFileFirmware_GivesNullForAVersionWithoutFolder()
        {
            // No test creates a folder for this version, so the result is null rather than an
            // exception.
            Assert.Null(new SourceData().GetFileFirmware(0x7A3));
        }
    }
}
