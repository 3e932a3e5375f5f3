using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using MVP;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Окно обновлений программы: ищет на сервере новый выпуск и критическое обновление текущего
    /// выпуска и запускает установку найденного; после запуска установки программу надо закрыть.
    /// </summary>
    internal sealed class CheckUpdatesViewModel : BaseViewModel
    {
        private readonly FormPresenter _presenter;
        private readonly IRunUpdateService _runUpdateService;
        private readonly IStartProcessService _startProcessService;
        private readonly IWindow _mainForm;
        private readonly Version _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
        private string _newReleaseAddress;
        private string _criticalUpdateAddress;
        private string _status = string.Empty;
        private bool _isNeedCloseApplication;

        public CheckUpdatesViewModel(FormPresenter presenter, IRunUpdateService runUpdateService,
            IStartProcessService startProcessService, IWindow mainForm)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _runUpdateService = runUpdateService ?? throw new ArgumentNullException(nameof(runUpdateService));
            _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));
            _mainForm = mainForm ?? throw new ArgumentNullException(nameof(mainForm));
        }

        public string CurrentVersion => _currentVersion.ToString();

        /// <summary>
        /// What the check found, or why nothing was found.
        /// </summary>
        public string Status
        {
            get => _status;
            private set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        public bool IsNewReleaseFound => _newReleaseAddress != null;

        public bool IsCriticalUpdateFound => _criticalUpdateAddress != null;

        /// <summary>
        /// Set when an update was started: the installer replaces the program once it is closed.
        /// </summary>
        public bool IsNeedCloseApplication
        {
            get => _isNeedCloseApplication;
            private set
            {
                _isNeedCloseApplication = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new release is compared by major and minor version, a critical update of this release
        /// by build and revision, as the check at start-up does, each read on its own; a server
        /// from which neither can be read is told in Status, as is any other failure of both.
        /// </summary>
        public async Task CheckAsync()
        {
            var baseAddress = Brand.Current.GetAddressOfUpdates(_presenter.IsTestUpdate);
            var newReleaseAddress = Path.Combine(baseAddress, "NewRelease/");
            var criticalUpdateAddress = Path.Combine(baseAddress, _presenter.GetMajorMinorVersion() + "/");
            Exception failure = null;
            async Task<string> ReadVersionAsync(string address)
            {
                try
                {
                    return await _presenter.CheckApplicationNewVersionAsync(address);
                }
                catch (Exception ex)
                {
                    failure = ex.GetBaseException();
                    return null;
                }
            }

            var newRelease = await ReadVersionAsync(newReleaseAddress);
            var criticalUpdate = await ReadVersionAsync(criticalUpdateAddress);
            _newReleaseAddress = _currentVersion.IsLessByMajorMinor(newRelease) ? newReleaseAddress : null;
            _criticalUpdateAddress = _currentVersion.IsLessByBuildRevision(criticalUpdate) ? criticalUpdateAddress : null;
            Status = IsNewReleaseFound ? string.Format(Resources.String665, newRelease)
                : IsCriticalUpdateFound ? string.Format(Resources.String666, criticalUpdate)
                : newRelease != null || criticalUpdate != null ? Resources.SearchUpdates
                : failure is System.Net.WebException or System.Net.Http.HttpRequestException ? Resources.NotConnectedWithServerNewReleases
                : failure.Message;
            OnPropertyChanged(nameof(IsNewReleaseFound));
            OnPropertyChanged(nameof(IsCriticalUpdateFound));
        }

        /// <summary>
        /// Starts the installation of the new release, or else of the critical update.
        /// </summary>
        public void RunUpdate()
        {
            var address = _newReleaseAddress ?? _criticalUpdateAddress;
            if (address != null && _runUpdateService.Run(address, _mainForm))
            {
                IsNeedCloseApplication = true;
            }
        }

        /// <summary>
        /// Opens the folder of the found update on the server, where its description lies.
        /// </summary>
        public void OpenUpdateDescription()
        {
            var address = _newReleaseAddress ?? _criticalUpdateAddress;
            if (address != null)
            {
                _startProcessService.StartProcess(address);
            }
        }
    }
}
