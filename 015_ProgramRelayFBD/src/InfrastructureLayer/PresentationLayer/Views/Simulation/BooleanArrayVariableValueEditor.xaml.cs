/*
 * Code-behind for a dialog that edits boolean array values, without text filtering. When the table
 * loads, the window width is locked to its columns. When the native window exists, its minimize
 * and maximize buttons are removed. Apply closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.Simulation;

/// <summary>
/// Arrays editor window
/// </summary>
public partial class BooleanArrayVariableValueEditor
{
    #region Consts

    private const int GWL_STYLE = -16;

    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;

    #endregion


    #region Methods

    /// <summary>
    /// Arrays editor window
    /// </summary>
    public BooleanArrayVariableValueEditor()
    {
        InitializeComponent();

        MainTable.Loaded += (s, e) => UpdateWindowWidth();
        SourceInitialized += Window_SourceInitialized;
    }

    private void ApplyClick(object sender, RoutedEventArgs e) => DialogResult = true;

    private void UpdateWindowWidth()
    {
        // Summing ActualWidth needs the columns already laid out, hence the Loaded hook. The extra
        // 40 is added on top, and the equal minimum and maximum pin the width.
        var innerWindowWidth = ((GridView)MainTable.View).Columns.Sum(column => column.ActualWidth) + 40;

        Width = innerWindowWidth;
        MinWidth = innerWindowWidth;
        MaxWidth = innerWindowWidth;
    }

    private void Window_SourceInitialized(object? sender, System.EventArgs e)
    {
        if (sender is not Window window)
            return;

        var windowHandle = new WindowInteropHelper(window).Handle;

        // SourceInitialized is when the native handle first exists. Clearing just the two button
        // bits from the current style leaves every other style flag unchanged.
        var currentStyle = GetWindowLong(windowHandle, GWL_STYLE);

        SetWindowLong(windowHandle, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
    }

    [DllImport("user32.dll")]
    static extern int GetWindowLong(nint hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

    #endregion
}
