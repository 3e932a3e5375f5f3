/*
 * Code-behind for the plugin-list tab view; it holds no logic of its own.
 */
using System.Windows.Controls;

namespace PluginUpdaterUI.Views;

/// <summary>Представление вкладки обновлений плагинов.</summary>
public partial class PluginsListView : UserControl
{
  #region Constructors

  /// <summary>Конструктор.</summary>
  public PluginsListView()
  {
    // Loads the layout declared in the markup.
    InitializeComponent();
  }

  #endregion Constructors
}
