/*
 * Variable store keyed by Guid: add, insert after, replace, remove and move variables, look up
 * descriptors and containment, and expose a catalog. Events report each kind of change with the
 * ids involved.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public interface IVariableManager
    {
        event Action<object, Guid> VariableInfoRemoved;
        event Action<object, IEnumerable<Guid>> VariablesInfoAdded;
        event Action<IEnumerable<Guid>, Guid> VariablesInfoInserted;
        event Action<Guid, Guid> VariableInfoReplaced;
        event Action<Guid, Guid> VariablePositionChanged;

        /// <summary>
        /// When filter is left null, the method is called with no filter argument.
        /// </summary>
        IEnumerable<BaseVariableInfo> GetVariables(System.Func<BaseVariableInfo, bool> filter = null);

        IVariableDescriptor GetVariableDescriptor(Guid idVariable);
        void Add(BaseVariableInfo variableInfo);
        void AddRange(IEnumerable<BaseVariableInfo> variableInfos);
        /// <summary>
        /// Inserts after the variable whose id is insertAfterVariableId.
        /// </summary>
        void AddAfter(BaseVariableInfo variableInfo, Guid insertAfterVariableId);
        void ReplaceVariable(BaseVariableInfo oldVariable, BaseVariableInfo newVariable);
        bool Remove(BaseVariableInfo infoVariable);
        bool RemoveByUniqueId(Guid variableId);
        void ChangePosition(Guid sourceVariableId, Guid insertAfterVariableId);
        bool ContainsByUniqueId(Guid uniqueId);
        DomainLayer.Helper.IVariablesCatalog Catalog { get; }
    }
}
