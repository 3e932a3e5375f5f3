/*
 * Plain data pair of a base variable snapshot and a function block template name, with no
 * validation of either.
 */
namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class VariableAsFbInstanceSnapshot
    {
        public VariableAsFbInstanceSnapshot(VariableSnapshot variableSnapshot, string functionBlockTemplateName)
        {
            VariableSnapshot = variableSnapshot;
            FunctionBlockTemplateName = functionBlockTemplateName;
        }

        public VariableSnapshot VariableSnapshot { get; }

        public string FunctionBlockTemplateName { get; }
    }
}
