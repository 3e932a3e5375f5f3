/*
 * Builds the user program by running the program-builder executable of a container device family
 * from the logic bin folder. It returns the path of the generated default.prg in the output
 * folder. Any old output is deleted first. The tool then runs on a background task that waits for
 * the process to exit, and the presence of the new file is the only success signal. Finally, the
 * file is rejected if it is larger than the family's user-program limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class BuildProgramFileService
    {
        #region Public Methods and Operators

        public async Task<string> GenerateProgramFile(ContainersVer2System containersVer2System)
        {
            if (containersVer2System == null)
                throw new ArgumentNullException(nameof(containersVer2System));

            string generatingFileName = await RunExecutableFileAsync(containersVer2System.ProgramBuilderFileName, "default.prg", "Logic.log").WithAggregatedExceptions();

            CheckUserProgramSize(generatingFileName, containersVer2System);
            return generatingFileName;
        }

        #endregion

        #region Methods

        private Task<string> RunExecutableFileAsync(string executingFileName, string generatingFileName, string logFileName)
        {
            if (generatingFileName == null) throw new ArgumentNullException(nameof(generatingFileName));
            if (executingFileName == null) throw new ArgumentNullException(nameof(executingFileName));
            if (logFileName == null) throw new ArgumentNullException(nameof(logFileName));

            string executingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, executingFileName);
            string generatingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, generatingFileName);

            // Deleting a stale file first means a file found after the run must come from this
            // run. If the delete does not take effect, the build stops with
            // InvalidOperationException.
            if (File.Exists(generatingFilePath))
            {
                File.Delete(generatingFilePath);
                if (File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(string.Format(
                        Jalmenex.DeviceContainersVer2.Properties.Resources.FileWasNotDeleted,
                        generatingFilePath));
                }
            }

            // The process is started and waited on inside a task, so the awaiting caller is not
            // blocked while the tool runs.
            return Task.Factory.StartNew(
                () =>
                {
                    var startInfo = new ProcessStartInfo(executingFilePath, " > " + logFileName)
                    {
                        UseShellExecute = true
                    };

                    startInfo.WorkingDirectory = Path.GetDirectoryName(executingFilePath) ??
                                                 throw new InvalidOperationException();
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;

                    using (Process process = Process.Start(startInfo))
                    {
                        // Process.Start can return null; then nothing is waited on, and the
                        // existence check below reports the failure.
                        process?.WaitForExit();
                    }

                    // The exit code is not read; only a missing output file counts as a failed
                    // build, and the log file name is put in the message.
                    if (!File.Exists(generatingFilePath))
                    {
                        throw new InvalidOperationException(string.Format(
                            Jalmenex.DeviceContainersVer2.Properties.Resources.ProjectWasNotCompiled, logFileName));
                    }

                    return generatingFilePath;
                });
        }

        private static void CheckUserProgramSize(string defaultProgramFile, ContainersVer2System containerSystem)
        {
            if (containerSystem == null)
            {
                throw new ArgumentNullException(nameof(containerSystem));
            }

            var info = new FileInfo(defaultProgramFile);

            long size = info.Length;
            // A file of exactly the limit passes. For example, a limit of 1000 bytes accepts a
            // 1000-byte file and rejects 1001 bytes with CompilerException.
            if (containerSystem.UserProgramMaxSize < size)
            {
                throw new CompilerException(Properties.Resources.DefaultPrgSizeMorePermissible, Jalmenex.Compiling.ClassError.Information);
            }
        }

        #endregion
    }
}
