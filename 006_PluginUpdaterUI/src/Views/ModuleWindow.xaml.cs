using System.Windows;
using PluginUpdaterUI.ViewModels;

namespace PluginUpdaterUI.Views;

/// <summary>Представление окна обновлений плагинов.</summary>
public partial class ModuleWindow : Window
{
  #region Constructors

  /// <summary>Конструктор.</summary>
  /// <param name="dataContext">Модель представления окна обновлений плагинов.</param>
  public ModuleWindow(PluginUpdaterViewModel dataContext)
  {
    // Named elements such as MainView exist only after this call.
    InitializeComponent();

    // The model is set on the inner view rather than on the window itself.
    MainView.DataContext = dataContext;
  }

  #endregion Constructors
}
