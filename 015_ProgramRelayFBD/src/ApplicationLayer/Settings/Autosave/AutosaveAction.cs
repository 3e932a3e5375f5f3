using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Действие автосохранения.</para>
    /// </summary>
    public sealed class AutosaveAction : IAutosaveAction
    {
        private readonly IApplicationSettingsRepository _settingsRepository;
        private readonly IAutosaveBackupDirectoryService _backupDirectoryService;
        private readonly IAutosaveSessionRepository _sessionRepository;
        private readonly IAutosaveSessionFactory _sessionFactory;
        private readonly IAutosaveSessionKeyFactory _sessionKeyFactory;
        private readonly IProjectSnapshotSaveService _projectSnapshotSaveService;
        private readonly IAutosaveSettingsUpdateService _settingsUpdateService;

        /// <summary>
        ///     <para>Создать <see cref="AutosaveAction"/>.</para>
        /// </summary>
        /// <param name="settingsRepository">
        ///     <para>Место хранения настроек приложения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="backupDirectoryService">
        ///     <para>Сервис получения папки сохранения резервной копии.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="sessionRepository">
        ///     <para>Место хранения сессии автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="sessionFactory">
        ///     <para>Фабрика создания сессии автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="sessionKeyFactory">
        ///     <para>Фабрика создания ключа сессии автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="projectSnapshotSaveService">
        ///     <para>Сервис сохранения снапшота проекта.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="settingsUpdateService">
        ///     <para>Сервис обновления настроек автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="settingsRepository"/> равен null.</para>
        ///     <para><paramref name="backupDirectoryService"/> равен null.</para>
        ///     <para><paramref name="sessionRepository"/> равен null.</para>
        ///     <para><paramref name="sessionFactory"/> равен null.</para>
        ///     <para><paramref name="sessionKeyFactory"/> равен null.</para>
        ///     <para><paramref name="projectSnapshotSaveService"/> равен null.</para>
        ///     <para><paramref name="settingsUpdateService"/> равен null.</para>
        /// </exception>
        public AutosaveAction(
            IApplicationSettingsRepository settingsRepository,
            IAutosaveBackupDirectoryService backupDirectoryService,
            IAutosaveSessionRepository sessionRepository,
            IAutosaveSessionFactory sessionFactory,
            IAutosaveSessionKeyFactory sessionKeyFactory,
            IProjectSnapshotSaveService projectSnapshotSaveService,
            IAutosaveSettingsUpdateService settingsUpdateService)
        {
            _settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
            _backupDirectoryService = backupDirectoryService ?? throw new ArgumentNullException(nameof(backupDirectoryService));
            _sessionRepository = sessionRepository ?? throw new ArgumentNullException(nameof(sessionRepository));
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            _sessionKeyFactory = sessionKeyFactory ?? throw new ArgumentNullException(nameof(sessionKeyFactory));
            _projectSnapshotSaveService = projectSnapshotSaveService ?? throw new ArgumentNullException(nameof(projectSnapshotSaveService));
            _settingsUpdateService = settingsUpdateService ?? throw new ArgumentNullException(nameof(settingsUpdateService));
        }

        /// <summary>
        ///     <para>Выполнить определённые действия для функции автосохранения.</para>
        /// </summary>
        /// <param name="context">
        ///     <para>Контекст проекта.</para>
        ///     <para>Не может быть равно null.</para>
        /// </param>
        /// <param name="showingMessage">
        ///     <para>Сервис вывода сообщений.</para>
        ///     <para>Не может быть равно null.</para>
        /// </param>
        /// <returns>
        ///     <para>Task, представляющий асинхронную операцию.</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="context"/> равен null.</para>
        ///     <para><paramref name="showingMessage"/> равен null.</para>
        /// </exception>
        public async Task ExecuteAsync(IProjectContext context, IShowingMessage showingMessage)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (showingMessage == null)
                throw new ArgumentNullException(nameof(showingMessage));

            ApplicationSettings settings = _settingsRepository.Load();
            AutosaveSettings autosaveSettings = settings.AutosaveSettings;

            // Settings are reloaded on every call, so a change takes effect on the next run
            // without a restart.
            if (autosaveSettings.IsEnabled == false)
                return;

            AutosaveProjectInfo projectInfo = context.GetProjectInfo();

            // With no project info there is nothing to save, and the call returns without a
            // message.
            if (projectInfo == null)
                return;

            // Resolve throws InvalidOperationException when no directory is available, and that
            // exception propagates out of this method.
            AutosaveBackupDirectoryResolveResult directoryResolveResult =
                _backupDirectoryService.Resolve(projectInfo, autosaveSettings);

            // Settings are updated before the snapshot is saved, so a fallback is recorded even if
            // the save later fails.
            _settingsUpdateService.Update(settings, directoryResolveResult);

            string backupDirectory = directoryResolveResult.Directory;
            // The session is reserved before the snapshot is taken, which fixes the file name for
            // this directory and project.
            AutosaveSession session = EnsureReservedForProject(backupDirectory, projectInfo);
            string sessionFilePath = session.FilePath;

            // Because of ConfigureAwait(false), the rest of the method, including the
            // notification, may run off the UI thread.
            ProjectSnapshot projectSnapshot = await context
                .GetSnapshotAsync(projectInfo)
                .ConfigureAwait(false);

            // A null snapshot skips both the save and the notification.
            if (projectSnapshot == null)
                return;

            await _projectSnapshotSaveService
                .SaveAsync(sessionFilePath, projectSnapshot)
                .ConfigureAwait(false);

            // The notification is shown after every save into the default folder, not only the
            // first.
            if (directoryResolveResult.UsedDefaultDirectory)
            {
                showingMessage.ShowNotification(
                    Brand.Current.AppTitle,
                    string.Format(
                        Resources.AutosaveDefaultDirectoryNotification,
                        directoryResolveResult.Directory),
                    JalmenexSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Reuses the stored session when its key matches the directory and project; otherwise it
        /// creates and stores a new one. The previous session is not disposed here.
        /// </summary>
        private AutosaveSession EnsureReservedForProject(
            string directory,
            AutosaveProjectInfo projectInfo)
        {
            AutosaveSessionKey sessionKey = _sessionKeyFactory.Create(directory, projectInfo);
            AutosaveSession session = _sessionRepository.Load();

            if (session != null && session.Key.Equals(sessionKey))
                return session;

            AutosaveSession newSession = _sessionFactory.Create(directory, projectInfo);

            _sessionRepository.Store(newSession);

            return newSession;
        }
    }
}
