// Stands in for WPF's FrameworkElement and what it is styled and sized with (PresentationFramework:
// Thickness, Style, EventSetter, FrameworkTemplate, ControlTemplate, PropertyPath): an element that
// keeps its data context, sizes, style and handlers. Without a renderer there is no layout, no
// template is applied and no element is ever loaded.
using System.Collections.ObjectModel;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public event EventHandler Initialized;

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        /// <summary>
        /// In this stub DataContext is a plain property, so a child does not get its parent's value
        /// as it does in WPF when unset.
        /// </summary>
        public object DataContext { get; set; }

        public double Width { get; set; } = double.NaN;

        public double MinWidth { get; set; }

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public Thickness Margin { get; set; }

        public double ActualWidth => 0;

        public double ActualHeight => 0;

        public bool IsLoaded => false;

        public bool ApplyTemplate()
        {
            return false;
        }

        public virtual void OnApplyTemplate()
        {
        }

        public void BringIntoView()
        {
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
            : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public class Style : Threading.DispatcherObject
    {
        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();
    }

    public abstract class SetterBase
    {
    }

    public sealed class SetterBaseCollection : Collection<SetterBase>
    {
    }

    public class EventSetter : SetterBase
    {
        public RoutedEvent Event { get; set; }

        public Delegate Handler { get; set; }
    }

    public abstract class FrameworkTemplate : Threading.DispatcherObject
    {
        /// <summary>
        /// Always null in this stub, while WPF finds the named element in the template applied to
        /// templatedParent.
        /// </summary>
        public object FindName(string name, FrameworkElement templatedParent)
        {
            return null;
        }
    }

    public sealed class PropertyPath
    {
        /// <summary>
        /// The path parameters are ignored here, unlike WPF, which keeps them.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
        }

        public string Path { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class ControlTemplate : FrameworkTemplate
    {
    }
}
