/*
 * Interface link types, with explicit values 0 and 1 that fix each member's number regardless of
 * order.
 */
namespace ProgramRelayFbd.Messages
{
    public enum InterfaceType
    {
        RS485 = 0,
        Ethernet = 1
    }
}
