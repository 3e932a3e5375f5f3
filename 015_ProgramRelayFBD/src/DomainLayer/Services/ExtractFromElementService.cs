/*
 * Gets the variables an element exposes, leaving out virtual ones. Elements that are not
 * IVariableDescriptorContainer yield an empty sequence. The filter runs lazily, and Cast throws if
 * a descriptor is not BaseVariableInfo.
 */
namespace ProgramRelayFBD.DomainLayer.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Jalmenex.ProgrammableRelay;

    internal sealed class ExtractFromElementService
    {
        internal static IEnumerable<BaseVariableInfo> GetNonVirtualVariables(Element element)
        {
            var container = element as IVariableDescriptorContainer;
            return container == null
                ? Enumerable.Empty<BaseVariableInfo>()
                : container.GetVariableDescriptors().Cast<BaseVariableInfo>().Where(item => !item.IsVirtual);
        }
    }
}
