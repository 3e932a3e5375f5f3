namespace Jalmenex.ExternalInterfaces.Drawing
{
    /// <summary>
    /// Keeps and gives back the states of elements.
    /// </summary>
    public static class SaverStatesFactory
    {
        /// <summary>
        /// The kept state of the element, or null for an element that keeps none.
        /// </summary>
        public static SaverElementState CreateSaver(IElementState element)
        {
            return element == null ? null : new SaverElementState(element);
        }

        /// <summary>
        /// Gives the element its kept state back; nothing happens for null.
        /// </summary>
        public static void Restore(SaverElementState saver)
        {
            saver?.Restore();
        }
    }
}
