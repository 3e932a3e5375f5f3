/*
 * Kinds of reference, numbered implicitly from 0 in declared order.
 */
namespace ProgramRelayFbd.Messages
{
    public enum ReferenceType
    {
        VariableAsCommand,
        Status,
        Poll,
        PollParameter
    }
}
