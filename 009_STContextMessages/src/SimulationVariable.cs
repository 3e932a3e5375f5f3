/*
 * One variable value used in simulation. It holds the variable index, the owning function block id
 * as an int, the raw value bytes kept by reference, the element type size and a string source file
 * id.
 */
namespace STContext.Messages
{
    public class SimulationVariable
    {
        public int VariableIndex { get; }

        public int FunctionBlockId { get; }
        public byte[] Value { get; }

        public int ElementTypeSize { get; }
        public string SourceFileId { get; }

        public SimulationVariable(int variableIndex, int functionBlockId, byte[] value, int elementTypeSize, string sourceFileId)
        {
            this.VariableIndex = variableIndex;
            this.FunctionBlockId = functionBlockId;
            this.Value = value;
            this.ElementTypeSize = elementTypeSize;
            this.SourceFileId = sourceFileId;
        }
    }
}
