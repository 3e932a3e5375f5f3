using System.Windows.Controls;
using PluginUpdaterUI.ViewModels;
using WpfAnimatedGif;

namespace PluginUpdaterUI.Views;

/// <summary>Представление модуля обновления плагинов.</summary>
public partial class PluginsUpdaterView : UserControl
{
  /// <summary>Пустой объект-заглушка, нужен для нормальной инициализация анимированной gif-картинки.</summary>
  private readonly ImageAnimationController? dummy; // не удалять этот объект

  #region Constructors

  /// <summary>Конструктор.</summary>
  public PluginsUpdaterView()
  {
    // не удалять три строки кода!
#pragma warning disable S1481
    dummy?.ToString();
#pragma warning restore S1481

    // The dummy field is always null, so this call never runs; it only keeps the WpfAnimatedGif
    // type referenced by this view before the XAML loads.
    InitializeComponent();
  }

  #endregion Constructors
}
