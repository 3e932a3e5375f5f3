/*
 * Implements the property grid's value UI service with a single multicast event. Each added
 * handler is asked in turn to add items for a row, and the collected items are returned as an
 * array.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Gives a property grid the glyphs that its handlers put beside the value of a row.
    /// </summary>
    internal sealed class GlyphService : IPropertyValueUIService
    {
        public event PropertyValueUIHandler QueryPropertyUIValueItems;

        public event System.EventHandler PropertyUIValueItemsChanged;

        public void AddPropertyValueUIHandler(PropertyValueUIHandler newHandler) => QueryPropertyUIValueItems += newHandler;

        public void RemovePropertyValueUIHandler(PropertyValueUIHandler newHandler) => QueryPropertyUIValueItems -= newHandler;

        public PropertyValueUIItem[] GetPropertyUIValueItems(ITypeDescriptorContext context, PropertyDescriptor propDesc)
        {
            var items = new ArrayList();
            QueryPropertyUIValueItems?.Invoke(context, propDesc, items);
            // With no handlers the result is an empty array; an entry that is not a
            // PropertyValueUIItem makes ToArray throw InvalidCastException.
            return (PropertyValueUIItem[])items.ToArray(typeof(PropertyValueUIItem));
        }

        public void NotifyPropertyValueUIItemsChanged() => PropertyUIValueItemsChanged?.Invoke(this, System.EventArgs.Empty);
    }
}
