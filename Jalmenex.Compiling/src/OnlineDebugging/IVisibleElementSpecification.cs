namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// Selects the pins that the user sees, whose values are read.
    /// </summary>
    public interface IVisibleElementSpecification
    {
        bool IsSatisfied(IOnlineDebugPinShape pinShape);

        /// <summary>
        /// Takes the visible part of the scheme anew.
        /// </summary>
        void Reset();
    }
}
