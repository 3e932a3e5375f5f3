/*
 * Execution-order groups numbered 0 to 2, with None set to -1 outside that range.
 */
namespace ProgramRelayFBD
{
    public enum GroupOrder
    {
        None = -1,
        FeedBack = 0,
        Retain = 1,
        Output = 2
    }
}
