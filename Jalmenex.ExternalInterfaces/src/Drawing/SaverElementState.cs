/*
 * Captures an element's state when it is created and later gives that same state object back to
 * the element.
 */
namespace Jalmenex.ExternalInterfaces.Drawing
{
    /// <summary>
    /// The kept state of an element.
    /// </summary>
    public sealed class SaverElementState
    {
        private readonly IElementState _element;
        private readonly object _state;

        internal SaverElementState(IElementState element)
        {
            _element = element;
            // SaveState runs right away, so the kept state is the one at creation time.
            _state = element.SaveState();
        }

        internal void Restore()
        {
            _element.RestoreState(_state);
        }
    }
}
