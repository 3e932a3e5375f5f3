/*
 * Severity of a program diagnostic. CompilerErrorData colours Warning and Error and leaves the
 * others uncoloured.
 */
namespace ProgramRelayFBD.DomainLayer.Entities
{
    public enum ProgramErrorSeverityStatus
    {
        Normal,
        Information,
        Warning,
        Error
    }
}
