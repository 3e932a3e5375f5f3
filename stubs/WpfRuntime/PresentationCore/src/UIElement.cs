// Stands in for WPF's UIElement and IInputElement (PresentationCore) on Mono's own Visual base,
// DependencyObject: an element that keeps its routed-event handlers and property values. Without
// a renderer there is no layout, input or focus routing: sizes stay zero, the element gets focus
// only through Keyboard.Focus, and an animation ends at once on its final value.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public interface IInputElement
    {
    }

    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }

    public class UIElement : Visual, IInputElement
    {
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown", typeof(KeyEventHandler), typeof(UIElement));

        public static readonly RoutedEvent PreviewMouseLeftButtonUpEvent =
            new RoutedEvent("PreviewMouseLeftButtonUp", typeof(MouseButtonEventHandler), typeof(UIElement));

        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        private readonly Dictionary<RoutedEvent, Delegate> _handlers = new Dictionary<RoutedEvent, Delegate>();

        public event KeyEventHandler KeyDown
        {
            add => AddHandler(KeyDownEvent, value);
            remove => RemoveHandler(KeyDownEvent, value);
        }

        public event KeyEventHandler PreviewKeyDown;

        public event KeyboardFocusChangedEventHandler GotKeyboardFocus;

        public event KeyboardFocusChangedEventHandler LostKeyboardFocus;

        public event RoutedEventHandler LostFocus;

        public event MouseEventHandler MouseEnter;

        public event MouseEventHandler MouseLeave;

        public event MouseButtonEventHandler PreviewMouseDown;

        public event MouseButtonEventHandler PreviewMouseRightButtonDown;

        public event MouseWheelEventHandler PreviewMouseWheel;

        public event TextCompositionEventHandler PreviewTextInput;

        public Visibility Visibility { get; set; }

        public Size DesiredSize { get; }

        public bool IsMouseOver => false;

        public bool IsKeyboardFocused => Keyboard.FocusedElement == this;

        public void AddHandler(RoutedEvent routedEvent, Delegate handler)
        {
            AddHandler(routedEvent, handler, false);
        }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            // handledEventsToo is ignored, and the handler's type is not checked against the
            // event's HandlerType, as WPF does, throwing ArgumentException.
            _handlers.TryGetValue(routedEvent, out var handlers);
            _handlers[routedEvent] = Delegate.Combine(handlers, handler);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (_handlers.TryGetValue(routedEvent, out var handlers))
            {
                _handlers[routedEvent] = Delegate.Remove(handlers, handler);
            }
        }

        public void BeginAnimation(DependencyProperty dp, AnimationTimeline animation)
        {
            // A null animation changes nothing here, where WPF takes it to remove the property's
            // running animations.
            if (animation == null)
            {
                return;
            }

            SetValue(dp, animation.GetFinalValue(GetValue(dp)));
            animation.OnCompleted();
        }

        public bool Focus()
        {
            // Always true here; WPF refuses focus to an element that is not focusable, visible or
            // enabled.
            return Keyboard.Focus(this) == this;
        }

        public virtual bool MoveFocus(TraversalRequest request)
        {
            // Always false here, whereas WPF moves focus to the next element in the requested
            // direction.
            return false;
        }

        public void Measure(Size availableSize)
        {
        }

        public void UpdateLayout()
        {
        }
    }
}
