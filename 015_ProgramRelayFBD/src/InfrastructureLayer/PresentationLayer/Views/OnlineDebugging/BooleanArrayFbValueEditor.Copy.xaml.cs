/*
 * Code-behind for a dialog that edits a boolean array. Once the native window exists, its minimize
 * and maximize buttons are stripped through the Win32 style bits. Once the table has loaded, the
 * window width is fixed to the total column width plus 40. Apply closes the dialog with a true
 * result.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;

    /// <summary>
    /// Interaction logic for BooleanArrayFbValueEditor.xaml
    /// </summary>
    public partial class BooleanArrayFbValueEditor
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int value);


        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // The native handle exists only from SourceInitialized onward, which is why this runs
            // from that event and not from the constructor.
            var hwnd = new WindowInteropHelper((Window)sender).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            // Clearing both style bits hides the two caption buttons while keeping the rest of the
            // window style.
            SetWindowLong(hwnd, GWL_STYLE, (int)(value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }

        public BooleanArrayFbValueEditor()
        {
            InitializeComponent();
            MainTable.Loaded += MainTable_OnLoaded;
            // ReSharper disable once AssignNullToNotNullAttribute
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
            // ActualWidth is known only after layout, hence the Loaded hook. For columns of 100
            // and 60 the width becomes 200, and equal min and max widths block horizontal
            // resizing.
            var checkBoxColumnWidth = ((GridView)MainTable.View).Columns.Sum(column => column.ActualWidth) + 40;
            Width = checkBoxColumnWidth;
            MinWidth = checkBoxColumnWidth;
            MaxWidth = checkBoxColumnWidth;
        }
    }
}
