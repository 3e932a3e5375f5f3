using System;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
	/// <summary>
	/// Предоставляет методы работы с устройством, чтобы генерировать стандартную схему кодера, используемую на плате и внешних устройствах.
	/// </summary>
	public sealed class ExternalBuildingEnvironment: IBuildEnvironment
	{
		private readonly IFormView _mainView;
		private readonly IProgramFileStorage _programFileStorage;
		private readonly IWriteCurrentProgramService _writeCurrentProgram;
	    private readonly IBuildCompilerFilesService _buildCompilerFilesService;

	    /// <summary>
		/// Инициализирует объект.
		/// </summary>
		/// <param name="programFileStorage">Агрегирует файлы кодеров текущей программы.</param>
		/// <param name="writeCurrentProgram">Предоставляет сервис записи конфигурации и пользовательской программы.</param>
		/// <param name="buildCompilerFilesService">Предоставляет методы работы с общими кодерами проекта.</param>
		/// <param name="mainView">Главное окно.</param>
        public ExternalBuildingEnvironment(IProgramFileStorage programFileStorage, IWriteCurrentProgramService writeCurrentProgram, IBuildCompilerFilesService buildCompilerFilesService, IFormView mainView)
	    {
	        _programFileStorage = programFileStorage;
	        _writeCurrentProgram = writeCurrentProgram;
	        _buildCompilerFilesService = buildCompilerFilesService;
	        _mainView = mainView;
        }

        /// <summary>
        /// Записывает на текущее устройство пользовательскую программу, которая реализована на FBD.
        /// </summary>
        /// <param name="compiler">Представляет компилятор, который содержит текущую схему.</param>
        /// <param name="programmingController">Позволяет отправлять в устройство информацию.</param>
        /// <param name="programmingView">Интерфейс окна записи настроек.</param>
        /// <param name="deviceDescription">Описание устройства, необходимое для записи.</param>
        /// <param name="configurationParameters">Описатель настроек.</param>
        /// <param name="messenger">Вывод сообщений пользователю.</param>
        /// <returns>Если <see cref="Task"/> возвращает <see langword="true"/>, значит операция прошла успешно.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="programmingView"/> - null.</exception>
        public Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription, System.Collections.Generic.IEnumerable<IConfigurationParameters> configurationParameters, IMessageStreamOut messenger)
		{
			// programmingView is used to hook the Load event and to show the dialog, so null is
			// rejected before anything is subscribed.
			if (programmingView == null)
			{
				throw new ArgumentNullException("programmingView");
			}

			// The messenger must also implement IMessageAdapter because OnViewLoad reports through
			// it. Any other IMessageStreamOut is rejected with ArgumentException.
			var messageAdapter = messenger as IMessageAdapter;
			if (messageAdapter == null)
			{
				throw new ArgumentException("messenger");
			}

			// Writing starts only after the dialog window has loaded, so the view already exists
			// to show progress. The DialogResult that OnViewLoad sets becomes the value ShowDialog
			// returns.
			programmingView.Window.Load += (sender, e) => this.OnViewLoad(programmingView, compiler, messageAdapter);
			// ShowDialog blocks until OnViewLoad closes the window, so the returned task is
			// already completed. It holds true only for DialogResult.Yes.
			return TaskEx.FromResult(programmingView.ShowDialog(((IWindow)this._mainView).Window) == DialogResult.Yes);
		}

		/// <summary>
		/// Отправляет файл прошивки на выбранное устройство.
		/// </summary>
		/// <param name="stream">Содержимое прошивки.</param>
		/// <param name="programmingController">Предоставляет методы отправки на устройство.</param>
		/// <param name="version">Версия прошивки.</param>
		/// <param name="errorStreamOut">Сообщения о состоянии операции отправки.</param>		
		/// <returns>Если <see cref="Task"/> возвращает <see langword="true"/>, значит операция прошла успешно.</returns>
		public Task<bool> WriteFirmwareAsync(Stream stream, IProgrammingController programmingController, string version, IMessageStreamOut errorStreamOut)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Runs on the dialog's Load event. Every path ends by setting DialogResult and closing the
		/// window, so the modal dialog never stays open after the write finishes, fails or is
		/// cancelled.
		/// </summary>
		private async void OnViewLoad(IProgrammingView view, BaseCompiler compiler, IMessageAdapter messenger)
        {
			var result = DialogResult.No;

			try
			{
			    // The compilation handler is registered only for the duration of this write. The
			    // using block disposes the registration whether the write completes or throws.
			    using (DomainEvents.Register<CompilationCompletedEvent>(this.OnCompilationCompleted))
			    {
			        await this._writeCurrentProgram.WriteProgramAsync(this._programFileStorage, compiler, view).WithAggregatedExceptions();
			    }
			    result = DialogResult.Yes;
			}
			catch (AggregateException exceptionIn)
			{
				// Flatten unwraps nested AggregateExceptions so that GetBaseException can
				// recognize a cancellation raised in any inner task. Cancellation gets a short
				// message, and any other failure is reported with the exception itself.
				var rootFlattenException = exceptionIn.Flatten();
				if (rootFlattenException.GetBaseException() is OperationCanceledException)
				{
					messenger.WriteMessage(Resources.UserProgramLoadingWasCanceled);
				}
				else
				{
					messenger.WriteMessage(rootFlattenException);
				}
			}
			finally
			{
				// result stays No unless WriteProgramAsync completed, so cancellation and errors
				// make ShowDialog return something other than Yes.
				view.Window.DialogResult = result;

                view.Window.Close();
			}
		}

	    /// <summary>
	    /// After compilation this builds the container program and saves the logic container data
	    /// as "&lt;name&gt;.dat" in the device bin folder. For example, a logic container named
	    /// Main gives Main.dat.
	    /// </summary>
	    private async Task OnCompilationCompleted(CompilationCompletedEvent ev)
	    {
            var containerParameterLocationService = new DomainLayer.ContainersVer2.Services.FindNodeIndexService();

            var programBuilder = new ContainersProgramBuilder(ev.LinkerDescriptionItemRepository, containerParameterLocationService, ev.FindContainerParameterLocation, ev.ContainerRepository);

	        var variables = new VariableDescriptionRepository();

	        await _buildCompilerFilesService.BuildProgram(ev.BuilderFacade, ev.Program, variables, ev.Compiler, ev.Variables, ev.ContainerRepository, programBuilder).WithAggregatedExceptions();

	        // A missing logic container descriptor or name throws InvalidOperationException, and
	        // then no file is written.
	        var logicContainerName = programBuilder.GetLogicContainerDescriptor()?.Name ?? throw new InvalidOperationException();

	        var dataWriter = new FileDataWriter(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, logicContainerName + ".dat"));

	        // The file write runs as a separate task instead of on the calling thread.
	        await TaskEx.Run(() => dataWriter.Write(ev.LogicContainerData)).WithAggregatedExceptions();
	    }
	}
}
