/*
 * Returns one variable's descriptor as a sealed command result, storing the VariableData as
 * passed, null included.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class GetVariableDescriptorResult : CommandResult
    {
        public GetVariableDescriptorResult(VariableData variableDescriptor)
        {
            VariableDescriptor = variableDescriptor;
        }

        public VariableData VariableDescriptor { get; }
    }
}
