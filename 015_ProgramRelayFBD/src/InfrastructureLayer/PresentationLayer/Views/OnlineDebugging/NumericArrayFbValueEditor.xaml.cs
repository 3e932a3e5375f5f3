/*
 * Code-behind for a fixed-width dialog that edits a numeric array value. It carries an input
 * pattern in the InputPattern dependency property, which the public constructor sets. After the
 * native window is created, the maximize and minimize buttons are removed from its style. After
 * the table loads, the width is fixed to the column widths plus 40. Apply closes the dialog with a
 * true result.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;

public partial class NumericArrayFbValueEditor
{
    public static readonly DependencyProperty InputPatternProperty =
	    DependencyProperty.Register("InputPattern", typeof(string), typeof(NumericArrayFbValueEditor), new PropertyMetadata(string.Empty));

    private const int GWL_STYLE = -16;
    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;
    
    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    public string InputPattern
    {
        get { return (string) GetValue(InputPatternProperty); }
        set { SetValue(InputPatternProperty, value); }
    }
    
    public NumericArrayFbValueEditor(string inputPattern)
    {
        InitializeComponent();
        MainTable.Loaded += MainTable_OnLoaded;
        InputPattern = inputPattern;
        SourceInitialized += Window_SourceInitialized;
    }

    protected NumericArrayFbValueEditor()
    {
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
        // This runs on Loaded because column ActualWidth is only known after layout. Width,
        // MinWidth and MaxWidth all get the same value, so the user cannot resize horizontally.
        // For example, columns of 120 and 80 give 240.
        var newWindowWidth = ((GridView)MainTable.View).Columns.Sum(column => column.ActualWidth) + 40;
        Width = newWindowWidth;
        MinWidth = newWindowWidth;
        MaxWidth = newWindowWidth;
    }
    
    private void Window_SourceInitialized(object? sender, System.EventArgs e)
    {
        if (sender is null)
            return;

        IntPtr windowHandle = new WindowInteropHelper((Window)sender).Handle;
        int fullValue = GetWindowLong(windowHandle, GWL_STYLE);
        SetWindowLong(windowHandle, GWL_STYLE, fullValue & (~WS_MAXIMIZEBOX) & (~WS_MINIMIZEBOX));
    }
}
