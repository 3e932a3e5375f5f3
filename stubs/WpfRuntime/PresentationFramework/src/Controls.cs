// Stands in for WPF's controls (PresentationFramework, System.Windows.Controls and
// System.Windows.Controls.Primitives) that the program's views and behaviours name: each keeps its
// content, text, children and handlers. Without a renderer no template builds their parts and no
// input raises their events.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class Control : FrameworkElement
    {
        public static readonly RoutedEvent MouseDoubleClickEvent =
            new RoutedEvent("MouseDoubleClick", typeof(Input.MouseButtonEventHandler), typeof(Control));

        public ControlTemplate Template { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public TextWrapping TextWrapping { get; set; }
    }

    /// <summary>
    /// Setting the text raises TextChanged, as WPF does for a change made in code.
    /// </summary>
    public class TextBox : TextBoxBase
    {
        private string _text = string.Empty;

        public string Text
        {
            get => _text;
            set
            {
                if (_text == (value ?? string.Empty))
                    return;

                _text = value ?? string.Empty;
                OnTextChanged(new TextChangedEventArgs());
            }
        }

        /// <summary>
        /// Both are plain values here: a negative start is kept, and setting Text leaves them
        /// unchanged. In WPF, a negative start throws and the selection stays within the text.
        /// </summary>
        public int SelectionStart { get; set; }

        public int SelectionLength { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    /// <summary>
    /// Lays its children out one beside another, the last filling the rest.
    /// </summary>
    public class DockPanel : Panel
    {
    }

    public abstract class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();

        protected override int VisualChildrenCount => Children.Count;

        protected override Visual GetVisualChild(int index)
        {
            return Children[index];
        }
    }

    public class UIElementCollection : IEnumerable
    {
        private readonly List<UIElement> _elements = new List<UIElement>();

        internal UIElementCollection()
        {
        }

        public int Count => _elements.Count;

        public UIElement this[int index] => _elements[index];

        public virtual int Add(UIElement element)
        {
            // The same element may be added twice, or to two panels, here; WPF throws when the
            // element already has a parent.
            _elements.Add(element ?? throw new ArgumentNullException(nameof(element)));
            return _elements.Count - 1;
        }

        public virtual void Clear()
        {
            _elements.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }

    public class RepeatButton : ButtonBase
    {
    }

    public abstract class TextBoxBase : Control
    {
        public event TextChangedEventHandler TextChanged;

        public bool AcceptsReturn { get; set; }

        public bool IsReadOnly { get; set; }

        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
            // Only handlers on this control run here; in WPF, TextChanged is a routed event that
            // bubbles up to ancestors.
            TextChanged?.Invoke(this, e);
        }
    }

    public class DragCompletedEventArgs : RoutedEventArgs
    {
    }

    public delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);

    public class Thumb : Control
    {
        public event DragCompletedEventHandler DragCompleted;
    }

    public class Track : FrameworkElement
    {
        public RepeatButton DecreaseRepeatButton { get; set; }

        public RepeatButton IncreaseRepeatButton { get; set; }

        public Thumb Thumb { get; set; }
    }

    public class ScrollBar : Control
    {
        public Orientation Orientation { get; set; } = Orientation.Vertical;
    }
}
