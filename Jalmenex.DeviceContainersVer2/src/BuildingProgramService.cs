/*
 * Runs a device's program builder and handles its description files. Description files are read
 * and written by name inside the device folder, and the serializer converts between their bytes
 * and DescriptionItem objects. RunExecutableFileAsync runs the builder from the device folder and
 * waits for it to exit. It then expects a file of the given name in the output folder and returns
 * that file's full path. The builder counts as failed when that file does not appear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2.Services;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Reads and writes the description files of a device's program and runs its builder: the
    /// builder lies in the device folder and writes what it makes into the output folder.
    /// </summary>
    public sealed class BuildingProgramService : IBuildingProgramService
    {
        private readonly string _deviceDirectory;
        private readonly string _outputDirectory;
        private readonly IDescriptionItemSerializer _serializer;

        public BuildingProgramService(string deviceDirectory, string outputDirectory, IDescriptionItemSerializer serializer)
        {
            _deviceDirectory = deviceDirectory ?? throw new ArgumentNullException(nameof(deviceDirectory));
            _outputDirectory = outputDirectory ?? throw new ArgumentNullException(nameof(outputDirectory));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public IEnumerable<DescriptionItem> LoadDescriptionItems(string fileName)
        {
            using (var stream = File.OpenRead(Path.Combine(_deviceDirectory, fileName)))
            {
                return _serializer.Deserialize(stream);
            }
        }

        public IEnumerable<byte> SerializeDescription(IEnumerable<DescriptionItem> items)
        {
            return _serializer.Serialize(items);
        }

        public async Task WriteDataToFileAsync(byte[] data, string fileName)
        {
            // FileMode.Create replaces an existing file of the same name, FileShare.None blocks
            // other access while writing, and the final true asks for asynchronous I/O with a
            // 4096-byte buffer.
            using (var stream = new FileStream(Path.Combine(_deviceDirectory, fileName), FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                await stream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An earlier file of the same name is deleted first, so that the file found afterwards is
        /// the one the builder made; when it is missing, the log tells why.
        /// </summary>
        public Task<string> RunExecutableFileAsync(string executingFileName, string generatingFileName, string logFileName)
        {
            // The method is not async, so these checks and the deletion below throw to the caller
            // directly, not through the returned task.
            if (executingFileName == null) throw new ArgumentNullException(nameof(executingFileName));
            if (generatingFileName == null) throw new ArgumentNullException(nameof(generatingFileName));
            if (logFileName == null) throw new ArgumentNullException(nameof(logFileName));

            var executingFilePath = Path.Combine(_deviceDirectory, executingFileName);
            var generatingFilePath = Path.Combine(_outputDirectory, generatingFileName);
            // Deleting and checking again ensures that an output file found later cannot be one
            // left by an earlier run.
            if (File.Exists(generatingFilePath))
            {
                File.Delete(generatingFilePath);
                if (File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(string.Format(Properties.Resources.FileWasNotDeleted, generatingFilePath));
                }
            }

            return Task.Run(() =>
            {
                // The log file name follows " > " in the arguments. The working directory is the
                // builder's own folder, which is the device folder when executingFileName has no
                // folder part.
                var startInfo = new ProcessStartInfo(executingFilePath, " > " + logFileName)
                {
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException(),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    // If Process.Start returns no process, nothing is awaited, and the file check
                    // below decides the result.
                    process?.WaitForExit();
                }

                // Success is judged only by whether the output file exists; the process exit code
                // is not read.
                if (!File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(string.Format(Properties.Resources.ProjectWasNotCompiled, logFileName));
                }

                return generatingFilePath;
            });
        }
    }
}
