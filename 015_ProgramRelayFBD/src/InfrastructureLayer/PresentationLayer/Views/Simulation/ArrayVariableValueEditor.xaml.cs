/*
 * Code-behind for a dialog that edits array values. It filters typed text with a regex pattern
 * passed in by the caller. Once the table has loaded, it locks the window width to the table's
 * columns. Once the native window exists, it removes the minimize and maximize buttons. Apply
 * closes the dialog with a true result.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Interop;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.Simulation;

/// <summary>
/// Arrays editor window
/// </summary>
public partial class ArrayVariableValueEditor
{
    private readonly Regex _inputRegex;

    #region Consts

    private const int GWL_STYLE = -16;

    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;

    #endregion


    #region Methods

    /// <summary>
    /// Arrays editor window
    /// </summary>
    /// <param name="inputPattern">Input fjield regex pattern</param>
    public ArrayVariableValueEditor(string inputPattern)
    {
        InitializeComponent();

        // Column widths are only measured once the table has loaded, so the width is locked then
        // rather than in the constructor.
        MainTable.Loaded += (s, e) => UpdateWindowWidth();
        SourceInitialized += Window_SourceInitialized;

        _inputRegex = new(inputPattern);
    }

    protected ArrayVariableValueEditor() => _inputRegex = new("");

    /// <summary>
    /// A match marks the typed text as handled, which keeps it out of the text box, so the pattern
    /// must describe the characters to reject.
    /// </summary>
    private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) => e.Handled = _inputRegex.IsMatch(e.Text);

    private void ApplyClick(object sender, RoutedEventArgs e) => DialogResult = true;

    private void UpdateWindowWidth()
    {
        // Adds 40 to the summed column widths: columns of 120 and 200 give 360. That value is set
        // as width, minimum and maximum, so the window cannot be resized horizontally.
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

        var currentStyle = GetWindowLong(windowHandle, GWL_STYLE);

        SetWindowLong(windowHandle, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
    }

    [DllImport("user32.dll")]
    static extern int GetWindowLong(nint hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

    #endregion
}
