/*
 * Holds one package row for a tab: fixed identity and text from the package, a mutable version and
 * state flags, and remove and update commands supplied by the tab. Settable members go through
 * SetProperty, which raises PropertyChanged only when the value differs; the owning tab listens
 * for IsSelected changes to refresh its selection state.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using ContentUpdater;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// Строка плагина во вкладке: данные пакета, его состояние, выбор и команды удаления и обновления.
    /// </summary>
    public class PluginViewModel : ObservableObject
    {
        private string _version;
        private bool _isInstalled;
        private bool _needUpdate;
        private bool _isSelected;
        private bool _isBusy;
        private string _error;

        /// <param name="token">Токен вкладки, которой принадлежит строка; её состояние меняет сама вкладка.</param>
        internal PluginViewModel(Package plugin, PackageStatus status, ICommand removeCommand, ICommand updateCommand, string token)
        {
            Id = plugin.Id;
            Title = plugin.Title;
            Description = plugin.Description;
            _version = plugin.Version.ToString();
            // Load builds the status with the update map's version for this Id, or null when the
            // map has no entry.
            NewVersion = status.MaxVersion;
            _isInstalled = status.IsInstalled;
            _needUpdate = status.NeedUpdate;
            RemoveCommand = removeCommand;
            UpdateCommand = updateCommand;
        }

        /// <summary>
        /// Tabs match rows to status messages and to their commands by this Id.
        /// </summary>
        public string Id { get; }

        public string Title { get; }

        public string Description { get; }

        public string Version
        {
            get => _version;
            // Set by the installed tab once an update succeeds.
            set => SetProperty(ref _version, value);
        }

        /// <summary>Максимальная версия доступного обновления.</summary>
        public string NewVersion { get; }

        public ICommand RemoveCommand { get; }

        public ICommand UpdateCommand { get; }

        public bool IsInstalled
        {
            get => _isInstalled;
            // Set by the all-plugins tab from status messages.
            set => SetProperty(ref _isInstalled, value);
        }

        /// <summary>Плагин можно установить или обновить.</summary>
        public bool NeedUpdate
        {
            get => _needUpdate;
            set => SetProperty(ref _needUpdate, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            // Per-row busy state during an update or removal, separate from the tab's loading
            // flag.
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>Текст ошибки последней операции над плагином.</summary>
        public string Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }
    }
}
