// Stands in for WPF's routed events (PresentationCore: RoutedEvent, RoutedEventArgs,
// RoutedEventHandler): an event's identity, under which elements keep their handlers, and the
// arguments whose Handled flag the handlers set. Without a renderer no input routes them.
using System;

namespace System.Windows
{
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, Type handlerType, Type ownerType)
        {
            Name = name;
            HandlerType = handlerType;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public Type HandlerType { get; }

        public Type OwnerType { get; }

        public override string ToString()
        {
            return OwnerType.Name + "." + Name;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
