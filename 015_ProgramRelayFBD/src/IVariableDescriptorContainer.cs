/*
 * Internal contract for objects holding one BaseVariableInfo as their descriptor.
 */
namespace ProgramRelayFBD
{

    internal interface IVariableDescriptorContainer
    {
        BaseVariableInfo VariableDescriptor { get; }
    }

}
