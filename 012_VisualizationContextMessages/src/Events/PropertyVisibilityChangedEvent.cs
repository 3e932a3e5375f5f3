/*
 * Immutable event holding an element's Guid, a required title and an untyped property, all set
 * once by the constructor.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class PropertyVisibilityChangedEvent : Event
    {
        public Guid ElementUniqueId { get; }
        public string Title { get; }
        public object ElementProperty { get; }

        public PropertyVisibilityChangedEvent(Guid elementId, string title, object elementProperty)
        {
            ElementUniqueId = elementId;
            // Only title is null-checked; a null elementProperty is accepted.
            Title = title ?? throw new ArgumentNullException(nameof(title));
            ElementProperty = elementProperty;
        }
    }
}
