/*
 * Looks up a variable by its descriptor info.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD
{
    internal interface IVariableCollectionContainer
    {
        /// <summary>
        /// May return null when no variable matches, so callers must check the result.
        /// </summary>
        [CanBeNull]
        BaseVariable GetVariable(BaseVariableInfo variableDescriptor);
    }

}
