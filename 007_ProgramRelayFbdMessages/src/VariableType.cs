/*
 * Variable data types, numbered implicitly: None is 0, and Array is 6.
 */
namespace ProgramRelayFbd.Messages
{
    public enum VariableType
    {
        None,
        Boolean,
        Byte,
        UInt,
        Long,
        Float,
        Array
    }
}
