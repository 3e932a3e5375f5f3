/*
 * Two read-only flags an element reports: CanFloat and CanString.
 */
namespace ProgramRelayFBD
{
    internal interface IPropertyElement
    {
        #region Fields

        bool CanFloat { get; }

        bool CanString { get; }

        #endregion
    }
}
