// Stands in for WPF's keyboard, mouse and text input (PresentationCore, System.Windows.Input): the
// event arguments and handler types that elements take, and Keyboard.Focus, which records the
// focused element. Without a renderer no device raises input.
namespace System.Windows.Input
{
    public static class Keyboard
    {
        internal static IInputElement FocusedElement { get; private set; }

        public static IInputElement Focus(IInputElement element)
        {
            FocusedElement = element;
            return element;
        }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public class KeyboardFocusChangedEventArgs : RoutedEventArgs
    {
    }

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public class MouseWheelEventArgs : MouseEventArgs
    {
    }

    public class TextCompositionEventArgs : RoutedEventArgs
    {
        internal TextCompositionEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public delegate void KeyboardFocusChangedEventHandler(object sender, KeyboardFocusChangedEventArgs e);

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);
}
