using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using ContentUpdater;
using PluginUpdaterUI.ViewModels;
using PluginUpdaterUI.Views;

namespace PluginUpdaterUI;

/// <summary>Главный интерфейс взаимодействия с модулем обновления плагинов.</summary>
public class PackageModule
{
  #region Fields

  private readonly IContentClient _client;
  private readonly List<PluginsListViewModel> _tabs;

  #endregion Fields

  #region Constructors

  /// <summary>Конструктор главного интерфейса взаимодействия с модулем обновления плагинов.</summary>
  /// <param name="client">Контроллер обновления плагинов.</param>
  public PackageModule(IContentClient client)
  {
    // All three tabs and the window share this one client.
    _client = client ?? throw new ArgumentNullException(nameof(client));

    var allPluginsTab = new AllPluginsListViewModel(Properties.Resources.AllPluginsTab, client);
    var installedPluginsTab = new InstalledPluginsListViewModel(Properties.Resources.InstalledPluginsTab, client);
    var notInstalledPluginsTab = new NeedUpdatePluginsListViewModel(Properties.Resources.UpdatesPluginsTab, client);

    // List order sets the tab order: all, installed, then updatable.
    _tabs = new List<PluginsListViewModel>
    {
      allPluginsTab,
      installedPluginsTab,
      notInstalledPluginsTab,
    };
  }

  #endregion Constructors

  #region Public methods

  /// <summary>Запуск интерфейса взаимодействия с модулем обновления плагинов.</summary>
  /// <returns><see langword="true" /> - был установлены/обновлены/удалены плагины, иначе - <see langword="false" />.</returns>
  public bool ShowDialog()
  {
    // запускаем главное окно интерфейса управления плагинами
    var dialog = new ModuleWindow(new PluginUpdaterViewModel(_client, _tabs));
    // Blocks until the window closes, so the tab flags below reflect everything done in the
    // dialog.
    dialog.ShowDialog();

    // были ли установлены/обновлены/удалены плагины
    bool result = _tabs.Any(t => t.IsPluginsInstallationStatusChanged);

    // Runs only after the result is read; clearing the tab list first would make the result always
    // false.
    CleanUp();

    return result;
  }

  #endregion Public methods

  #region Private methods

  /// <summary>Очистка ресурсов после закрытия модуля управления плагинами.</summary>
  private void CleanUp()
  {
    // The default messenger is process-wide, so tabs stay registered for messages until they are
    // explicitly unregistered.
    foreach (var tab in _tabs)
    {
      // отключаем от получения сообщений всех вкладок
      WeakReferenceMessenger.Default.UnregisterAll(tab);
    }

    // After clearing, a later ShowDialog call opens a window with no tabs and returns false.
    _tabs.Clear();
  }

  #endregion Private methods
}
