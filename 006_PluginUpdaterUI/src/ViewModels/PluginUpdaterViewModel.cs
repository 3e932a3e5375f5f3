using ContentUpdater;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>Модель окна обновлений плагинов: вкладки и выбранная вкладка.</summary>
    public class PluginUpdaterViewModel : ObservableObject
    {
        private PluginsListViewModel _selectedTab;

        /// <param name="client">Контроллер обновления плагинов, общий для вкладок.</param>
        /// <param name="tabs">Вкладки в порядке показа.</param>
        public PluginUpdaterViewModel(IContentClient client, IReadOnlyList<PluginsListViewModel> tabs)
        {
            Tabs = tabs;
            _selectedTab = tabs.Count > 0 ? tabs[0] : null;
        }

        public IReadOnlyList<PluginsListViewModel> Tabs { get; }

        public PluginsListViewModel SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }
    }
}
