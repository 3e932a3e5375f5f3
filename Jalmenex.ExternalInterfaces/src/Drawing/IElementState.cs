namespace Jalmenex.ExternalInterfaces.Drawing
{
    /// <summary>
    /// Element of a diagram whose state is kept while it is out of the diagram, e.g. between the
    /// undoing and the redoing of its insertion.
    /// </summary>
    public interface IElementState
    {
        object SaveState();

        void RestoreState(object state);
    }
}
