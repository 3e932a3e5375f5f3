/*
 * Builds the relay's program file by running an external builder executable, then rejects the
 * result if it is larger than the device allows. GenerateProgramFile checks its argument and
 * awaits RunExecutableFileAsync. That method deletes any old output file, starts the builder named
 * by the container system on a pool task, waits for it to exit, and returns the output path. The
 * path then goes to CheckUserProgramSize, which throws CompilerException when the file exceeds
 * UserProgramMaxSize. The old file must be deleted first because the run counts as successful only
 * if the output file exists afterwards.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
   using Jalmenex.DeviceContainersVer2;
   using Jalmenex.ProgrammableRelay.ContainersVer2;
   using System;
   using System.Diagnostics;
   using System.IO;
   using System.Threading.Tasks;
   using ProgramRelayFBD.Properties;

   /// <summary>
   /// Предоставляет сервис для создания файла текущей программы плк
   /// </summary>
   public sealed class BuildCurrentProgramFileService
   {
      /// <summary>
      /// Сгенерировать и получить файл текущей программы плк
      /// </summary>
      /// <param name="containersVer2System">Система контейнеров для данного устройства</param>
      /// <returns>Путь к сгенерированному файлу</returns>
      public async Task<string> GenerateProgramFile(ContainersVer2System containersVer2System)
      {
         if (containersVer2System == null)
         {
            throw new ArgumentNullException(nameof(containersVer2System));
         }

         // The builder writes to the fixed output name "default.prg". "Logic.log" is the log name
         // passed on its command line and reported if no output appears.
         var defaultProgramFile = await 
            RunExecutableFileAsync(containersVer2System.ProgramBuilderFileName, "default.prg", "Logic.log").WithAggregatedExceptions();

         CheckUserProgramSize(defaultProgramFile, containersVer2System);

         return defaultProgramFile;
      }

      #region Private members

      private Task<string> RunExecutableFileAsync(string executingFileName, string generatingFileName, string logFileName)
      {
         if (generatingFileName == null)
         {
            throw new ArgumentNullException(nameof(generatingFileName));
         }

         if (executingFileName == null)
         {
            throw new ArgumentNullException(nameof(executingFileName));
         }

         if (logFileName == null)
         {
            throw new ArgumentNullException(nameof(logFileName));
         }

         string executingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, executingFileName);
         string generatingFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, generatingFileName);

         // A leftover file from an earlier build would pass the existence check after the run. So
         // it is removed here, and the build is refused if the delete did not take effect.
         if (File.Exists(generatingFilePath))
         {
            File.Delete(generatingFilePath);

            if (File.Exists(generatingFilePath))
            {
               throw new InvalidOperationException(string.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.FileWasNotDeleted, generatingFilePath));
            }
         }

         return Task.Factory.StartNew(() =>
         {
            // The arguments are " > " followed by the log name. The working directory is the
            // executable's own folder, so relative names are resolved there.
            var startInfo = new ProcessStartInfo(executingFilePath, " > " + logFileName)
            {
               UseShellExecute = true,
               WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException(),               
               WindowStyle = ProcessWindowStyle.Hidden,
               CreateNoWindow = true
            };

            using (Process process = Process.Start(startInfo))
            {
               // Process.Start can return null when no new process is started. In that case
               // nothing is awaited and the output-file check below decides the result.
               process?.WaitForExit();
            }

            // The exit code is never read. The presence of the output file is the only sign that
            // the build succeeded.
            if (!File.Exists(generatingFilePath))
            {
               throw new InvalidOperationException(string.Format(Jalmenex.DeviceContainersVer2.Properties.Resources.ProjectWasNotCompiled, logFileName));
            }

            return generatingFilePath;
         });
      }

      private static void CheckUserProgramSize(string defaultProgramFile, ContainersVer2System containerSystem)// throws CompilerException
      {
         if (containerSystem == null)
         {
            throw new ArgumentNullException(nameof(containerSystem));
         }

         // The length is in bytes and the comparison is strict. With a limit of 4096, a 4096-byte
         // file passes and a 4097-byte file throws.
         long actualDefaultProgramSize = new FileInfo(defaultProgramFile).Length;

         if (containerSystem.UserProgramMaxSize < actualDefaultProgramSize)
         {
            throw new CompilerException(Resources.DefaultPrgSizeMorePermissible, Jalmenex.Compiling.ClassError.CompilationError);
         }
      }

      #endregion
   }
}
