// Stands in for WPF's Window and Application (PresentationFramework) with WindowInteropHelper and
// the window enums: a window keeps its title, position and handlers, but without a renderer it is
// never shown: Show does nothing, ShowDialog returns null at once, no window handle is made, and
// Application.LoadComponent loads no XAML, so a view keeps only what its own code gives it. Close
// raises Closed.
using System.Windows.Controls;

namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual = 0,
        CenterScreen = 1,
        CenterOwner = 2
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public class Window : ContentControl
    {
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.Register("Top", typeof(double), typeof(Window), new PropertyMetadata(double.NaN));

        private bool _closed;

        public event EventHandler SourceInitialized;

        public event EventHandler Closed;

        public string Title { get; set; }

        public double Left { get; set; } = double.NaN;

        public double Top
        {
            get => (double)GetValue(TopProperty);
            set => SetValue(TopProperty, value);
        }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public bool? DialogResult { get; set; }

        public static Window GetWindow(DependencyObject dependencyObject)
        {
            return dependencyObject as Window;
        }

        public void Show()
        {
        }

        public bool? ShowDialog()
        {
            return null;
        }

        public void Close()
        {
            if (_closed)
            {
                return;
            }

            _closed = true;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSourceInitialized(EventArgs e)
        {
            SourceInitialized?.Invoke(this, e);
        }
    }

    public class Application : Threading.DispatcherObject
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class WindowInteropHelper
    {
        public WindowInteropHelper(Window window)
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public IntPtr Owner { get; set; }
    }
}
