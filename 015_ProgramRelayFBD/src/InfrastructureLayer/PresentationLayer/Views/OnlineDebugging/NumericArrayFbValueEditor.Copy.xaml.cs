/*
 * Code-behind for a dialog that edits a numeric array. The public constructor loads the XAML
 * content and stores the caller's input pattern in a dependency property, where bindings in the
 * view can read it. It also hooks two events. Once the native window exists, the minimize and
 * maximize buttons are removed through Win32 style bits. Once the table has loaded, the window
 * width is fixed to the summed column widths plus 40. Apply closes the dialog with a true result.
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
    /// Interaction logic for NumericArrayFbValueEditor.xaml
    /// </summary>
    public partial class NumericArrayFbValueEditor
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = unchecked((int)0x00010000L);
        private const int WS_MINIMIZEBOX = unchecked((int)0x00020000L);
        /// <summary>
        /// The default is an empty string, which the public constructor overwrites with the
        /// caller's pattern.
        /// </summary>
        public static readonly DependencyProperty InputPatternProperty = DependencyProperty.Register(nameof(InputPattern), typeof(string), typeof(NumericArrayFbValueEditor), new PropertyMetadata(string.Empty));

        public string InputPattern
        {
            get => (string)GetValue(InputPatternProperty);
            set => SetValue(InputPatternProperty, value);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        public NumericArrayFbValueEditor(string inputPattern)
        {
            InitializeComponent();
            MainTable.Loaded += MainTable_OnLoaded;
            InputPattern = inputPattern;
            // ReSharper disable once AssignNullToNotNullAttribute
            SourceInitialized += Window_SourceInitialized;
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

#pragma warning disable S1186
        private void MainTable_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateWindowWidth();
        }

        private void UpdateWindowWidth()
        {
            // For columns of 120 and 80 the width becomes 240, and equal min and max widths keep
            // the user from resizing horizontally.
            var checkBoxColumnWidth = ((GridView)MainTable.View).Columns.Sum(column => column.ActualWidth) + 40;
            Width = checkBoxColumnWidth;
            MinWidth = checkBoxColumnWidth;
            MaxWidth = checkBoxColumnWidth;
        }
#pragma warning restore S1186

#pragma warning disable S1144
        /// <summary>
        /// Builds no content and subscribes to no events, leaving InputPattern at its default.
        /// </summary>
        protected NumericArrayFbValueEditor()
#pragma warning restore S1144
        { }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // The handle is available only from SourceInitialized onward, which is why the style
            // change happens here.
            IntPtr hwnd = new WindowInteropHelper((Window)sender).Handle;
            int value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}
