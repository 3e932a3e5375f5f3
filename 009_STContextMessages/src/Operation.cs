/*
 * Sealed pair of an integer opcode and an integer stack movement, both stored unchecked.
 */
namespace STContext.Messages
{
    public sealed class Operation
    {
        public int OpCode { get; }
        public int StackMovement { get; }
        public Operation(int opCode, int stackMovement) 
        { 
            OpCode = opCode;
            StackMovement = stackMovement;
        }
    }
}
