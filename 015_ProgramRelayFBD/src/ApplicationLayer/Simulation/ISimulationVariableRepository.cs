/*
 * Declares a store that pairs a BaseVariableInfo with a BaseVariable, looks entries up by real
 * variable or by unique Guid, lists infos with their values, tests Guid membership and clears.
 * Most queries are narrowed by an ISpecification over BaseVariableInfo.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    /// <summary>
    /// Хранит переменные для симуляции
    /// </summary>
    public interface ISimulationVariableRepository
    {
        void Store(BaseVariableInfo variableInfo, BaseVariable realVariable);

        /// <summary>
        /// The specification defaults to null here, whereas GetByUniqueId and GetAllWithValues give
        /// it no default, so callers must pass it explicitly.
        /// </summary>
        BaseVariableInfo GetByRealVariable(BaseVariable variable, ISpecification<BaseVariableInfo> specification = null);

        BaseVariableInfo GetByUniqueId(Guid variableUId, ISpecification<BaseVariableInfo> specification);

        /// <summary>
        /// Each item is a named tuple of the variable info and its value, typed as object.
        /// </summary>
        IEnumerable<(BaseVariableInfo varInfo, object value)> GetAllWithValues(ISpecification<BaseVariableInfo> specification);

        bool ContainsByUniqueId(Guid uniqueId);

        /// <summary>
        /// Очищает репозитарий
        /// </summary>
        void Clear();
    }
}
