/*
 * Compiles a project by running the system's program-builder executable, then returns the
 * generated default.prg as a PrgFile. Any earlier output file is deleted first, so a file found
 * afterwards can only come from this run. The executable runs hidden from its own folder on a
 * separate task, which waits for it to exit. The output is then read whole through the injected
 * read service.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal class RunProgramBuilderFile : IRunProgramBuilderFile
    {
        private const string GeneratingFileName = "default.prg";
        private const string LogFileName = "Logic.log";
        private readonly IReadFromFileService _readFromFile;

        public RunProgramBuilderFile(IReadFromFileService readFromFile)
        {
            _readFromFile = readFromFile;
        }

        public async Task<ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder.PrgFile> Run(ContainersVer2System containersVer2System)
        {
            if (containersVer2System == null)
                throw new ArgumentNullException(nameof(containersVer2System));

            // Without a builder file name there is no executable to run.
            if (string.IsNullOrWhiteSpace(containersVer2System.ProgramBuilderFileName))
                throw new InvalidOperationException();

            var executingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containersVer2System.ProgramBuilderFileName);
            var generatingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, GeneratingFileName);

            if (File.Exists(generatingFilePath))
            {
                File.Delete(generatingFilePath);
                // Checking again after Delete catches a file that stayed in place, so an old
                // output can never be taken for the new one.
                if (File.Exists(generatingFilePath))
                    throw new InvalidOperationException(string.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.FileWasNotDeleted, generatingFilePath));
            }

            var binFilepath = await Task.Factory.StartNew(() =>
            {
                // The text " > Logic.log" is passed to the executable as its argument. If no
                // output appears, the error message points the user to that log name.
                var startInfo = new ProcessStartInfo(executingFilePath, " > " + LogFileName)
                {
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException(),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                };

                using (var process = Process.Start(startInfo))
                {
                    // Process.Start may return null, hence the null-conditional call. Success is
                    // judged only by whether the output file exists, not by the exit code.
                    process?.WaitForExit();
                }

                if (!File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(string.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.ProjectWasNotCompiled, LogFileName));
                }

                return generatingFilePath;
            });

            return ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder.PrgFile.From(await _readFromFile.ReadAsync(binFilepath, async stream =>
            {
                // The buffer is sized to the whole stream, and a single ReadAsync must fill it. A
                // short read throws instead of returning part of a program.
                var readingBuffer = new byte[stream.Length];
                stream.Position = 0;
                if (await stream.ReadAsync(readingBuffer, 0, readingBuffer.Length) != stream.Length)
                    throw new InvalidOperationException();

                return readingBuffer;
            }), containersVer2System);
        }
    }
}
