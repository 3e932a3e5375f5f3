/*
 * Builds the device program by running a builder executable and returns the path of the
 * "default.prg" file it writes to the output folder. Store passes the builder name from the
 * container system to RunExecutableFileAsync, then checks the resulting file's size against that
 * system's limit. Any old output file is deleted before the builder starts, so the file's presence
 * afterwards is what shows the build succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2.Properties;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
  public sealed class CurrentProgramFileStorage : IProgramFileStorage
  {
    public async Task<string> Store(ContainersVer2System containersVer2System)
    {
      if (containersVer2System == null)
        throw new ArgumentNullException(nameof (containersVer2System));
      // The builder is awaited before the size check, so the check always sees a file that this
      // run produced.
      string file = await TaskExtensions.WithAggregatedExceptions(RunExecutableFileAsync(containersVer2System.ProgramBuilderFileName, "default.prg", "Logic.log"));
      CheckUserProgramSize(file, containersVer2System);
      return file;
    }

    private Task<string> RunExecutableFileAsync(
      string executingFileName,
      string generatingFileName,
      string logFileName)
    {
      if (generatingFileName == null)
        throw new ArgumentNullException(nameof (generatingFileName));
      if (executingFileName == null)
        throw new ArgumentNullException(nameof (executingFileName));
      if (logFileName == null)
        throw new ArgumentNullException(nameof (logFileName));
      string executingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, executingFileName);
      string generatingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, generatingFileName);
      // If a stale "default.prg" were left in place, a failed build would look like a success. A
      // file that is still there after Delete stops the run early.
      if (File.Exists(generatingFilePath))
      {
        File.Delete(generatingFilePath);
        if (File.Exists(generatingFilePath))
          throw new InvalidOperationException(string.Format(Resources.FileWasNotDeleted, generatingFilePath));
      }
      // The process runs on a task, so the caller awaits it and does not block while the builder
      // runs.
      return Task.Factory.StartNew<string>(() =>
      {
        ProcessStartInfo processStartInfo1 = new ProcessStartInfo(executingFilePath, " > " + logFileName);
        processStartInfo1.UseShellExecute = true;
        ProcessStartInfo processStartInfo2 = processStartInfo1;
        // Relative paths used by the builder resolve against its own folder.
        processStartInfo2.WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException();
        processStartInfo2.WindowStyle = ProcessWindowStyle.Hidden;
        processStartInfo2.CreateNoWindow = true;
        // Process.Start can return null; then there is nothing to wait on, and the file check
        // below decides the outcome.
        using (Process process = Process.Start(processStartInfo2))
          process?.WaitForExit();
        if (!File.Exists(generatingFilePath))
          throw new InvalidOperationException(string.Format(Resources.ProjectWasNotCompiled, logFileName));
        return generatingFilePath;
      });
    }

    private static void CheckUserProgramSize(
      string defaultProgramFile,
      ContainersVer2System containerSystem)
    {
      if (containerSystem == null)
        throw new ArgumentNullException(nameof (containerSystem));
      long length = new FileInfo(defaultProgramFile).Length;
      // A file equal to the limit passes. For example, with a limit of 1000, a length of 1000 is
      // accepted and a length of 1001 throws.
      if (containerSystem.UserProgramMaxSize < length)
        throw new CompilerException(ProgramRelayFBD.Properties.Resources.DefaultPrgSizeMorePermissible, default (ClassError));
    }
  }
}
