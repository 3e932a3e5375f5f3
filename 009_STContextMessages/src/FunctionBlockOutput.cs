/*
 * A function block output: the type and name from Output plus an integer variable index, with no
 * pin metadata.
 */
namespace STContext.Messages
{
    public class FunctionBlockOutput : Output
    {
        public int VariableIndex { get; }

        public FunctionBlockOutput(DataType type, string name, int variableIndex)
            : base(type, name)
        {
            this.VariableIndex = variableIndex;
        }
    }
}
