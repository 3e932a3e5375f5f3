/*
 * Code-behind for a fixed-width dialog that edits a boolean array value. Once the native window
 * exists, the style bits for its maximize and minimize buttons are cleared. Once the table is laid
 * out, the window width is locked to the sum of its column widths plus a margin. The Apply button
 * sets a true dialog result.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;

public partial class BooleanArrayFbValueEditor 
{
    private const int GWL_STYLE = -16;
    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;
    
    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    
    /// <summary>
    /// This handler runs on SourceInitialized because the window handle is only available from then
    /// on. It reads the current GWL_STYLE value and writes it back with the two button bits
    /// cleared.
    /// </summary>
    private void Window_SourceInitialized(object? sender, System.EventArgs e)
    {
        if (sender is null)
            return;

        IntPtr windowHandle = new WindowInteropHelper((Window)sender).Handle;
        int fullValue = GetWindowLong(windowHandle, GWL_STYLE);
        SetWindowLong(windowHandle, GWL_STYLE, fullValue & (~WS_MAXIMIZEBOX) & (~WS_MINIMIZEBOX));
    }
    
    public BooleanArrayFbValueEditor()
    {
        InitializeComponent();
        MainTable.Loaded += MainTable_OnLoaded;
        SourceInitialized += Window_SourceInitialized;
    }

    private void ApplyClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
    
    private void MainTable_OnLoaded(object sender, RoutedEventArgs e)
    {
        UpdateWindowWidth();
    }

    private void UpdateWindowWidth()
    {
        var newWindowWidth = ((GridView)MainTable.View).Columns.Sum(column => column.ActualWidth) + 40;
        Width = newWindowWidth;
        MinWidth = newWindowWidth;
        MaxWidth = newWindowWidth;
    }
}
