/*
 * An element whose variable reference can be set or reset, and which reports the name of the
 * property that holds that reference.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

internal interface IWritingVariableReferenceElement
{
    void SetVariableReference(BaseVariableInfo variableDescriptor);

    void ResetVariableReference();

    string GetVariableReferencePropertyName();
}
