/*
 * Holds a byte counter that starts at zero and, in an unchecked context, wraps from 255 to 0.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class CommandBlockNumberGenerator
    {
        public byte CurrentNumber => _number;
        public void Increment() => _number++;

        private byte _number;
    }
}
