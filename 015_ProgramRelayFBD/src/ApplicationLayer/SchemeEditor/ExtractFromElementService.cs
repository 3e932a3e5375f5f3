/*
 * Returns a container's non-virtual descriptors, or an empty sequence for a null container; unlike
 * the macro variant, every virtual descriptor is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class ExtractFromElementService : IExtractFromElementService
    {
#nullable enable
        /// <summary>
        /// Получает неопределенные, как виртуальную переменную, дескрипторы переменных из контейнера дескрипторов переменных
        /// </summary>
        public IEnumerable<BaseVariableInfo> GetNonVirtualVariables(IVariableDescriptorContainer? variableDescriptorContainer)
        {
            if (variableDescriptorContainer is null)
            {
                return Enumerable.Empty<BaseVariableInfo>();
            }

            // Deferred: the container is read and filtered only when the result is enumerated.
            return from BaseVariableInfo item in variableDescriptorContainer.GetVariableDescriptors()
                   where !item.IsVirtual
                   select item;
        }
#nullable disable
    }
}
