/*
 * Declares one query that returns BaseVariableInfo items, named as non-virtual, taken from an
 * IVariableDescriptorContainer.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IExtractFromElementService
    {
        IEnumerable<BaseVariableInfo> GetNonVirtualVariables(IVariableDescriptorContainer variableDescriptorContainer);
    }
}
