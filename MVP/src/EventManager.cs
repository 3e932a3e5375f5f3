using System;
using System.Collections.Generic;

namespace MVP
{
    /// <summary>
    /// Stores event handlers by key, so that a class with many events keeps one table instead of a
    /// delegate field per event.
    /// </summary>
    public sealed class EventManager : IDisposable
    {
        private readonly Dictionary<object, Delegate> _handlers = new Dictionary<object, Delegate>();

        public void AddHandler(object key, Delegate handler)
        {
            _handlers.TryGetValue(key, out var current);
            _handlers[key] = Delegate.Combine(current, handler);
        }

        public void RemoveHandler(object key, Delegate handler)
        {
            if (!_handlers.TryGetValue(key, out var current))
                return;

            var rest = Delegate.Remove(current, handler);
            if (rest == null)
                _handlers.Remove(key);
            else
                _handlers[key] = rest;
        }

        /// <summary>
        /// Calls the handlers stored under the key with the sender and arguments; nothing happens
        /// when none are stored.
        /// </summary>
        public void Fire(object key, object sender, EventArgs args)
        {
            if (!_handlers.TryGetValue(key, out var handlers))
                return;

            foreach (var handler in handlers.GetInvocationList())
            {
                if (handler is EventHandler eventHandler)
                    eventHandler(sender, args);
                else
                    handler.DynamicInvoke(sender, args);
            }
        }

        public void Clear()
        {
            _handlers.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
