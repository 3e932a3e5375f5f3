/*
 * Refreshes a single diagram text primitive on request.
 */
namespace ProgramRelayFBD.Behaviors
{
    using Nevron.Diagram;

    public interface IRefreshTextPrimitive
    {
        void RefreshTextPrimitive(NTextPrimitive textPrimitive);
    }
}
