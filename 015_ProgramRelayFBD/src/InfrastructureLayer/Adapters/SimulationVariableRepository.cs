/*
 * Keeps an in-memory map from each real BaseVariable to its simulation info record and answers
 * lookups filtered by an optional or required specification. Store fills the map and Clear empties
 * it. Lookups go by key, by UniqueId, or by a full scan. GetAllWithValues pairs each matching info
 * with its key's ValueSimulator, boxed as object.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class SimulationVariableRepository : ISimulationVariableRepository
    {
        private readonly Dictionary<BaseVariable, BaseVariableInfo> _variableInfos = new();

        public void Store(
            BaseVariableInfo variableInfo,
            BaseVariable realVariable)
        {
            // Dictionary.Add throws ArgumentException when the same real variable is stored twice,
            // so a reload needs Clear first.
            _variableInfos.Add(realVariable, variableInfo);
        }

        public BaseVariableInfo? GetByRealVariable(
            BaseVariable variable,
            ISpecification<BaseVariableInfo>? specification = null)
        {
            var variableInfo = _variableInfos.GetValueOrDefault(variable);
            // A missing key yields null, and a null specification means no filtering, so the
            // record is returned as is.
            if (variableInfo == null || specification == null)
            {
                return variableInfo;
            }

            return !specification.IsSatisfied(variableInfo) ? null : variableInfo;
        }

        public BaseVariableInfo? GetByUniqueId(
            Guid variableUId,
            ISpecification<BaseVariableInfo> specification)
        {
            // Linear scan over all records. If several records share an id, the first one that
            // passes the specification in dictionary enumeration order wins.
            return _variableInfos.Values.FirstOrDefault(
                item => Equals(item.UniqueId, variableUId) && specification.IsSatisfied(item));
        }

        public IEnumerable<(BaseVariableInfo varInfo, object value)> GetAllWithValues(
            ISpecification<BaseVariableInfo> specification)
        {
            // The query is deferred, so ValueSimulator is read only when the caller enumerates it.
            // Changing the map during that enumeration makes the dictionary throw.
            return _variableInfos
                .Where(item => specification.IsSatisfied(item.Value))
                .Select(item => (item.Value, (object)item.Key.ValueSimulator));
        }

        public bool ContainsByUniqueId(Guid uniqueId)
        {
            return _variableInfos.Values.Any(item => item.UniqueId == uniqueId);
        }

        public void Clear()
        {
            _variableInfos.Clear();
        }

        public IEnumerable<BaseVariableInfo> GetAll(ISpecification<BaseVariableInfo> specification)
        {
            return _variableInfos.Values.Where(specification.IsSatisfied);
        }
    }
}
