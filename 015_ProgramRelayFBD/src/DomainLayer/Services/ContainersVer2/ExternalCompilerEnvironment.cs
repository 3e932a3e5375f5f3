/*
 * Writes a user program to the device through an external build step. The given compiler first
 * runs into a memory stream, then a programming dialog is shown modally. When the dialog loads, a
 * batch file builds the program file, its size is checked against the device family limit, and the
 * file is sent to the device over Modbus. The load handler sets the dialog result to Yes after a
 * successful write, Cancel on cancellation and No otherwise, and WriteUserProgram returns true
 * only for Yes. Firmware writing throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Properties;
using TaskEx = System.Threading.Tasks.TaskEx;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.DomainLayer.Services.ContainersVer2
{
   /// <summary>
   /// Среда для компиляции и записи программ при помощи внешних компиляторов
   /// </summary>
   public sealed class ExternalCompilerEnvironment : IBuildEnvironment
   {
      #region Fields

      /// <summary>
      /// Main window: owner of the programming dialog, source of the connected device and its
      /// description, and target for error messages.
      /// </summary>
      private readonly IFormView _mainView;
      private readonly IBuildingProgramService _buildingService;

      #endregion

      #region Methods

      /// <summary>
      /// Ctr
      /// </summary>
      public ExternalCompilerEnvironment(IBuildingProgramService buildingProgramService, IFormView mainView)
      {
         _mainView = mainView;
         _buildingService = buildingProgramService;
      }

      /// <summary>
      /// Составление и запись программы
      /// </summary>
      /// <exception cref="ArgumentNullException"><paramref name="programmingView"/> is <see langword="null" /></exception>
      public async Task<Boolean> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, DeviceDescription deviceDescription,
                                                  IEnumerable<IConfigurationParameters> configurationParameters, IMessageStreamOut errorStreamOut)
      {
         if (programmingView == null)
            throw new ArgumentNullException(nameof(programmingView));

         //Неэфективный код, однако будет работать
         using (var stream = new MemoryStream())
         {
            //Предварительная компиляция для формирования default.prg
            await compiler.RunAsync(stream).WithAggregatedExceptions();

            // Runs only after the compiler has finished; an exception from the compile step
            // propagates before any dialog is shown.
            var result = RunExternalCompiler(programmingView);
            return result == DialogResult.Yes;
         }
      }

      public Task<Boolean> WritingFirmwareAsync(Stream stream, IProgrammingController programmingController, String version, IMessageStreamOut errorStreamOut)
      {
         throw new NotSupportedException();
      }

      [NotNull]
      private DialogResult RunExternalCompiler([NotNull] IProgrammingView view)
      {
         var cancellationTokenSource = new CancellationTokenSource();
         try
         {
            // The handler is attached before ShowDialog so that it runs when the window loads; all
            // build and write work happens inside it while the dialog is modal.
            view.Window.Load += OnViewLoad;
            return view.ShowDialog(_mainView.Window);
         }
         finally
         {
            // The view is disposed however the dialog ends, including when ShowDialog throws.
            view.Dispose();
            cancellationTokenSource.Dispose();
         }
      }

      /// <summary>
      /// Выполнить составления программу, запись в устройство и перезапуск устройства
      /// </summary>
      private async void OnViewLoad(Object sender, EventArgs eventArgs)
      {
         // The sender is cast to ProgrammingForm, the concrete window whose CancellationToken and
         // progress methods are used below.
         var view = (ProgrammingForm)sender;
         var result = DialogResult.No;

         // Чтобы поместить код, сгенерированный компилятором, в модель UI-потока
         var syncContext = SynchronizationContext.Current;
         var cancellationToken = view.CancellationToken;
         try
         {
            view.SetProgressValue(0, Resources.FilesBuilding);

            // Checked before building starts, so a cancellation requested by now skips the build
            // and write and ends with Cancel.
            cancellationToken.ThrowIfCancellationRequested();
            var programFileName = await CreateProgramFile();

            view.SetProgressValue(0, Resources.String464);

            view.SetProgressValue(1);

            const UInt16 fileAddress = 0xFFF0;
            // Progress values are posted through the synchronization context captured at the start
            // of the handler, so the view is updated on the thread that owns it; a reported value
            // s is shown as s + 3.
            await WriteProgramFileToDevice(programFileName, fileAddress, s => syncContext.Post(
               a =>
               {
                  view.SetProgressValue(s + 3);
               }, null), cancellationToken).WithAggregatedExceptions();

            // Set before the wait below, but if that wait is cancelled, the catch branch changes
            // the result to Cancel even though the write has succeeded.
            result = DialogResult.Yes;

            //Прогресс бар переходит в режим "бегунка", рестарт устройства
            view.SetProgressValue(-1, Resources.String657);

            // Waits 10000 ms (ten seconds) while the device restarts; the token can end the wait
            // early with TaskCanceledException.
            await TaskEx.Delay(10000, cancellationToken);
         }
         catch (Exception item)
         {
            String error = null;

            var e = item;
            if (e != null)
            {
               // OperationCanceledException, including TaskCanceledException from the delay, gives
               // Cancel. An AggregateException is flattened: each inner cancellation gives Cancel,
               // and any other inner exception sets the error text, with the last one handled
               // winning. Any other exception sets the error text from its base exception.
               if (e is OperationCanceledException)
                  result = DialogResult.Cancel;
               else if (e is AggregateException)
                  ((AggregateException)e).Flatten().Handle(foo =>
                  {
                     if (foo is OperationCanceledException)
                        result = DialogResult.Cancel;
                     else
                        error = foo.GetBaseException().ToString();
                     // Returning true marks every inner exception as handled, so Handle does not
                     // rethrow.
                     return true;
                  });
               else
                  error = e.GetBaseException().ToString();
            }
            // Only non-cancellation failures reach the main window; a cancelled run closes the
            // dialog without a message.
            if (error != null)
               _mainView.SetErrorMessage(error);
         }
         finally
         {
            // Setting DialogResult and closing ends the modal ShowDialog in RunExternalCompiler,
            // which returns this value to WriteUserProgram.
            view.DialogResult = result;
            view.Close();
         }
      }

      [NotNull, ItemNotNull]
      private async Task<String> CreateProgramFile()
      {
         // The building service returns the path of the built program file, which is size-checked
         // before being returned for writing.
         var defaultProgramFile = await _buildingService.RunExecutableFileAsync("make_PR210-312.bat", "default.prg", "Logic.log").WithAggregatedExceptions();
         // The device family is cast with as, so a family that is not ContainersVer2System arrives
         // as null and CheckUserProgramSize throws ArgumentNullException.
         CheckUserProgramSize(defaultProgramFile, _mainView.ConnectedDescription.DeviceFamily as ContainersVer2System);
         return defaultProgramFile;
      }

      /// <returns>Задача, завершающаяся, когда программа будет записана</returns>
      /// <exception cref="ArgumentNullException"><paramref name="programFileName"/> is <see langword="null" /></exception>
      /// <exception cref="IOException">Ошибка ввода-вывода</exception>
      /// <exception cref="UnauthorizedAccessException">В доступе к файлу отказано операционной системой</exception>
      [NotNull]
      private async Task WriteProgramFileToDevice([NotNull] String programFileName, UInt16 fileAddress, [NotNull] Action<Int32> getProgress, CancellationToken cancellationToken)
      {
         // The file is opened read-only and stays open until the Modbus write task completes, then
         // the using block closes it.
         using (var file = File.OpenRead(programFileName))
            await _mainView.Device.WriteFileByModbus(file, fileAddress, getProgress, cancellationToken);
      }

      /// <summary>
      /// Проверка размера выбранного файла на соответствия размеру памяти логики
      /// </summary>
      /// <exception cref="ArgumentNullException"> <paramref name="containerSystem"/> is null.</exception>
      /// <exception cref="CompilerException"> File size is more than permissible.</exception>
      private static void CheckUserProgramSize([NotNull] String defaultProgramFile, [NotNull] ContainersVer2System containerSystem)
      {
         if (containerSystem == null)
            throw new ArgumentNullException(nameof(containerSystem));

         // Проверяем размер кода
         var nSize = new FileInfo(defaultProgramFile).Length;
         // A file exactly at UserProgramMaxSize is accepted; with a limit of 1000 bytes, a
         // 1001-byte file raises a CompilerException of class Error.
         if (containerSystem.UserProgramMaxSize < nSize)
            throw new CompilerException(Resources.DefaultPrgSizeMorePermissible, ClassError.Error);
      }

      #endregion
   }
}
