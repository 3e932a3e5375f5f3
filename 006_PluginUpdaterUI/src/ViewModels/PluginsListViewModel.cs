/*
 * Base for the plugin tabs. Load rebuilds Plugins from the client, pairing each package with its
 * installed flag and any update version. UpdatePlugins and RemovePlugins run client operations and
 * broadcast a PluginStatusChangedMessage under all three tab tokens, so each tab adjusts its rows
 * through the handler its subclass registered under its own token. Collection and row events keep
 * AreAllSelected and CanSetup current.
 */
using ContentUpdater;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PluginUpdaterUI.Messages;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// Вкладка со списком плагинов. Вкладки оповещают друг друга об изменении состояния плагинов
    /// сообщениями по токенам вкладок.
    /// </summary>
    public abstract class PluginsListViewModel : ObservableRecipient
    {
        /// <summary>
        /// Each tab registers its message handler under one of these tokens, and Notify sends under
        /// all three.
        /// </summary>
        protected const string NotifyAllToken = "All";
        protected const string NotifyInstalledToken = "Installed";
        protected const string NotifyUpdateToken = "ToUpdate";

        protected readonly IContentClient _client;
        protected readonly string _currentToken;

        private int _pluginsNotifyCount;
        private string _noPluginsTitle;
        private string _noPluginsDescription;
        /// <summary>
        /// Starts true so progress shows from construction, since subclass constructors start Load
        /// without awaiting it.
        /// </summary>
        private bool _isBusy = true;

        protected PluginsListViewModel(string title, IContentClient client, string token)
        {
            Title = title;
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _currentToken = token;
            // Subscribed before any row exists, so every row added later gets a selection handler.
            Plugins.CollectionChanged += OnPluginsChanged;
        }

        public string Title { get; }

        public ObservableCollection<PluginViewModel> Plugins { get; } = new ObservableCollection<PluginViewModel>();

        /// <summary>Число плагинов, о которых оповещает заголовок вкладки.</summary>
        public int PluginsNotifyCount
        {
            get => _pluginsNotifyCount;
            set => SetProperty(ref _pluginsNotifyCount, value);
        }

        public string NoPluginsTitle
        {
            get => _noPluginsTitle;
            set => SetProperty(ref _noPluginsTitle, value);
        }

        public string NoPluginsDescription
        {
            get => _noPluginsDescription;
            set => SetProperty(ref _noPluginsDescription, value);
        }

        /// <summary>Вкладка загружает список; пока он не загружен, видна анимация ожидания.</summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // properties are raised only then.
                if (SetProperty(ref _isBusy, value))
                {
                    OnPropertyChanged(nameof(IsProgressVisible));
                    OnPropertyChanged(nameof(CanSetup));
                }
            }
        }

        public Visibility IsProgressVisible
        {
            get => IsBusy ? Visibility.Visible : Visibility.Collapsed;
            set => IsBusy = value == Visibility.Visible;
        }

        /// <summary>Были ли установлены, обновлены или удалены плагины.</summary>
        public bool IsPluginsInstallationStatusChanged { get; protected set; }

        /// <summary>
        /// <see langword="true" /> - выбраны все плагины, <see langword="false" /> - ни одного, <see langword="null" /> - часть.
        /// </summary>
        public bool? AreAllSelected
        {
            get
            {
                var selected = Plugins.Count(p => p.IsSelected);
                // Three rows: none selected gives false, all three give true, one gives null; no
                // rows at all gives false.
                return selected == 0 ? false : selected == Plugins.Count ? true : null;
            }
            set
            {
                // Null leaves the selection unchanged; true or false is applied to every row, each
                // raising its own selection notification.
                if (value == null) return;
                foreach (var plugin in Plugins)
                {
                    plugin.IsSelected = value.Value;
                }
            }
        }

        public bool CanSetup => CanExecuteSetupCommand();

        public abstract ICommand SetupCommand { get; }

        public abstract string SetupCommandImageSource { get; }

        public abstract string SetupCommandTitle { get; }

        public abstract string SetupCommandTooltip { get; }

        /// <summary>
        /// Requires at least one selected row and a finished load, so an empty list disables it;
        /// rows that are busy do not block it.
        /// </summary>
        protected virtual bool CanExecuteSetupCommand() => AreAllSelected != false && !IsBusy;

        protected void AddViewModelsToCollection(IEnumerable<PluginViewModel> plugins, Dispatcher dispatcher)
        {
            var list = plugins.ToList();
            // The sequence is materialized on the calling thread, then Invoke adds the rows on the
            // dispatcher's thread and blocks until done.
            dispatcher.Invoke(() => list.ForEach(Plugins.Add));
        }

        /// <summary>
        /// Заново заполняет вкладку пакетами с их состоянием. Без связи с сервером список остаётся
        /// пустым и показывает тексты об отсутствии связи.
        /// </summary>
        protected async Task Load(Func<Task<IEnumerable<Package>>> getPackages, string noPluginsTitle, string noPluginsDescription)
        {
            // The finally clears IsBusy on every exit, including the connection-failure return and
            // exceptions.
            IsBusy = true;
            try
            {
                // Cleared first, so a failed connection leaves the list empty rather than stale.
                Plugins.Clear();
                // This read sits outside the inner try, so an error here does not produce the
                // no-connection texts.
                var installed = (await _client.InstalledPackages()).Select(p => p.Id).ToList();
                Dictionary<string, string> idToUpdate;
                IEnumerable<Package> packages;
                try
                {
                    // Maps package Id to the maximum version available as an update; having an
                    // entry is what marks a package as needing an update.
                    idToUpdate = await _client.IsUpdateRequiredToMaxValidVersion();
                    packages = await getPackages();
                }
                catch (HttpRequestException)
                {
                    NoPluginsTitle = Properties.Resources.NoInternetConnectionTitle;
                    NoPluginsDescription = Properties.Resources.NoInternetConnectionDescription;
                    return;
                }

                foreach (var package in packages)
                {
                    // Example: with {A: 2.0}, package A gets needUpdate true and maxVersion 2.0,
                    // while package B gets false and null.
                    var needUpdate = idToUpdate.TryGetValue(package.Id, out var maxVersion);
                    // Each row's commands find the row by Id when executed, so once the row has
                    // left Plugins the command acts on an empty list.
                    Plugins.Add(new PluginViewModel(package, new PackageStatus(installed.Contains(package.Id), needUpdate, maxVersion),
                        new AsyncRelayCommand(() => RemovePlugins(Plugins.Where(p => p.Id == package.Id).ToList())),
                        new AsyncRelayCommand(() => UpdatePlugins(Plugins.Where(p => p.Id == package.Id).ToList())),
                        _currentToken));
                }

                // Null clears texts left from an earlier load, such as the no-connection ones.
                NoPluginsTitle = Plugins.Count == 0 ? noPluginsTitle : null;
                NoPluginsDescription = Plugins.Count == 0 ? noPluginsDescription : null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>Устанавливает или обновляет плагины; неудавшиеся получают текст ошибки.</summary>
        protected async Task UpdatePlugins(IReadOnlyCollection<PluginViewModel> plugins)
        {
            // All rows are marked busy and their old errors cleared before the single batch call.
            foreach (var plugin in plugins)
            {
                plugin.IsBusy = true;
                plugin.Error = null;
            }

            try
            {
                // One Restore call covers the batch. Example: A and B are sent and B fails, so B
                // shows the error and only A is announced as updated.
                var failedIds = (await _client.Restore(plugins.Select(p => p.Id))).FailedPackages.Select(f => f.Id).ToList();
                foreach (var plugin in plugins)
                {
                    if (failedIds.Contains(plugin.Id))
                        plugin.Error = Properties.Resources.UpdatePluginError;
                    else
                        Notify(plugin.Id, PluginStatus.Updated);
                }
            }
            catch (Exception)
            {
                // Any exception gives every row in the batch the error text.
                plugins.ToList().ForEach(p => p.Error = Properties.Resources.UpdatePluginError);
            }
            finally
            {
                plugins.ToList().ForEach(p => p.IsBusy = false);
            }
        }

        /// <summary>Удаляет плагины по одному; неудавшиеся получают текст ошибки.</summary>
        protected async Task RemovePlugins(IReadOnlyCollection<PluginViewModel> plugins)
        {
            // Rows are removed one at a time, so one failure does not stop the rest.
            foreach (var plugin in plugins)
            {
                try
                {
                    plugin.IsBusy = true;
                    plugin.Error = null;
                    await _client.UninstallPackage(plugin.Id);
                    // Message delivery is synchronous and the installed tab removes the row here,
                    // so callers pass a copied list, not Plugins.
                    Notify(plugin.Id, PluginStatus.Deleted);
                }
                catch (Exception)
                {
                    plugin.Error = Properties.Resources.UninstallPluginError;
                }
                finally
                {
                    plugin.IsBusy = false;
                }
            }
        }

        /// <summary>Оповещает все вкладки, и эту тоже, об изменении состояния плагина.</summary>
        private void Notify(string id, PluginStatus status)
        {
            IsPluginsInstallationStatusChanged = true;
            // The sender's own token is included, so the acting tab updates through its own
            // handler; each token gets a new message.
            foreach (var token in new[] { NotifyAllToken, NotifyInstalledToken, NotifyUpdateToken })
            {
                Messenger.Send(new PluginStatusChangedMessage(id, status), token);
            }
        }

        private void OnPluginsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear raises a reset whose NewItems is null, handled as no new rows.
            foreach (PluginViewModel plugin in e.NewItems ?? Array.Empty<PluginViewModel>())
            {
                plugin.PropertyChanged += OnPluginChanged;
            }

            OnSelectionChanged();
        }

        private void OnPluginChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes matter here; busy, error and status changes are ignored.
            if (e.PropertyName == nameof(PluginViewModel.IsSelected))
                OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            OnPropertyChanged(nameof(AreAllSelected));
            OnPropertyChanged(nameof(CanSetup));
        }
    }
}
