/*
 * A variable that is an instance of a function block, identified by template name. The base
 * default value is always null, because the constructor passes null.
 */
namespace STContext.Messages
{
    public sealed class VaraibleAsFunctionBlockInstance : Variable
    {
        public string FunctionBlockTemplateName { get; }

        public VaraibleAsFunctionBlockInstance(DataType type, string name, string functionBlockTemplateName)
            : base(type, name, null)
        {
            this.FunctionBlockTemplateName = functionBlockTemplateName;
        }
    }
}
