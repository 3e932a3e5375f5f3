/*
 * Builds program bytes by running an external builder executable and reading the default.prg it
 * writes to the output folder. Load passes the system's builder name to RunExecutableFileAsync,
 * which clears old output, runs the process on a task and returns the output path.
 * CheckUserProgramSize then rejects oversized files before their bytes are read.
 */
using System.Diagnostics;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class CurrentProgramFileRepository : IProgramFileRepository
{
    public async Task<byte[]> Load(ContainersVer2System containersVer2System)
    {
        if (containersVer2System is null)
            throw new ArgumentNullException(nameof(containersVer2System));

        var defaultPrgFile = await RunExecutableFileAsync(
            containersVer2System.ProgramBuilderFileName,
            "default.prg",
            "Logic.log").WithAggregatedExceptions();
        // The size check runs before reading, so a file over UserProgramMaxSize is never loaded
        // into memory.
        CheckUserProgramSize(defaultPrgFile, containersVer2System);
        using var file = File.OpenRead(defaultPrgFile);
        var fileData = new byte[file.Length];
        file.Position = 0;
        file.Read(fileData, 0, fileData.Length);
        return fileData;
    }

    private static Task<string> RunExecutableFileAsync(
        string executingFileName,
        string generatingFileName,
        string logFileName)
    {
        if (generatingFileName is null)
            throw new ArgumentNullException(nameof(generatingFileName));

        if (executingFileName is null)
            throw new ArgumentNullException(nameof(executingFileName));

        if (logFileName is null)
            throw new ArgumentNullException(nameof(logFileName));

        var executingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, executingFileName);
        var generatingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, generatingFileName);

        // Old output is deleted first so the later existence check proves this run produced the
        // file. If deletion fails silently, it throws rather than risk returning a stale program.
        if (File.Exists(generatingFilePath))
        {
            File.Delete(generatingFilePath);
            if (File.Exists(generatingFilePath))
                throw new InvalidOperationException(String.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.FileWasNotDeleted, generatingFilePath));
        }

        var execute = () =>
        {
            // The log file name is appended to the argument string after " > ". The hidden process
            // runs in its own folder, so its relative paths resolve there.
            ProcessStartInfo proxProcessInformation = new(executingFilePath, " > " + logFileName)
            {
                UseShellExecute = true,
                WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException(),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };
            using (Process? builderProgram = Process.Start(proxProcessInformation))
            {
                // WaitForExit blocks the worker thread until the builder finishes, so the output
                // check below sees the final result.
                builderProgram?.WaitForExit();
            }

            // A missing output file means the build failed, and the message names the log file.
            if (!File.Exists(generatingFilePath)) throw new InvalidOperationException(String.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.ProjectWasNotCompiled, logFileName));
            return generatingFilePath;
        };

        // The blocking launch and wait run off the caller's thread, while the argument checks
        // above throw synchronously.
        return Task.Factory.StartNew(execute);
    }

    private static void CheckUserProgramSize(string defaultProgramFile, ContainersVer2System containerSystem)
    {
        if (containerSystem is null)
            throw new ArgumentNullException(nameof(containerSystem));
        
        var actualSize = new FileInfo(defaultProgramFile).Length;
        // The comparison is strict, so with a maximum of 1024 a 1024-byte file passes and a
        // 1025-byte file throws.
        if (containerSystem.UserProgramMaxSize < actualSize)
            throw new CompilerException(Resources.DefaultPrgSizeMorePermissible, default(ClassError));
    }
}
