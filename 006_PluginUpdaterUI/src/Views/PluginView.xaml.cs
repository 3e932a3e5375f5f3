/*
 * Code-behind for the package control; it holds no logic of its own.
 */
using System.Windows.Controls;

namespace PluginUpdaterUI.Views;

/// <summary>Представление пакета.</summary>
public partial class PluginView : UserControl
{
  #region Constructors

  /// <summary>Конструктор.</summary>
  public PluginView()
  {
    // Builds the controls declared in the markup.
    InitializeComponent();
  }

  #endregion Constructors
}
