/*
 * A function block input: adds an integer variable index to the type, name and pin metadata that
 * Input stores.
 */
namespace STContext.Messages
{
    public class FunctionBlockInput : Input
    {
        public int VariableIndex { get; }

        public FunctionBlockInput(DataType type, string name, int variableIndex, UnitPinMetaData metaData)
            : base(type, name, metaData)
        {
            this.VariableIndex = variableIndex;
        }
    }
}
