/*
 * Selects operation direction; Write has value 0 and Read 1, so default(ReadWriteMode) is Write.
 */
namespace ProgramRelayFBD
{
    public enum ReadWriteMode
    {
        Write,
        Read
    }
}
