/*
 * Filters a descriptor container for use inside macros. A null container gives an empty sequence.
 * Otherwise a descriptor is kept when it is not virtual, or when the macro in/out specification
 * accepts it.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class ExtractFromElementInMacroService : IExtractFromElementService
    {
        public ExtractFromElementInMacroService()
        {
        }

#nullable enable

        /// <summary>
        /// Получает неопределенные, как виртуальную переменную в контексте макросов, 
        /// дескрипторы переменных из контейнера дескрипторов переменных
        /// </summary>
        public IEnumerable<BaseVariableInfo> GetNonVirtualVariables(IVariableDescriptorContainer? variableDescriptorContainer)
        {
            if (variableDescriptorContainer is null)
            {
                return Enumerable.Empty<BaseVariableInfo>();
            }

            // The query is deferred, so the container is read each time the result is enumerated.
            // The typed from clause casts each item and throws if one is not a BaseVariableInfo.
            return from BaseVariableInfo item in variableDescriptorContainer.GetVariableDescriptors()
                   where !item.IsVirtual ||
                         MacroInOutVariableSpecification.Instance.IsSatisfied(item)
                   select item;
        }

#nullable disable
    }
}
