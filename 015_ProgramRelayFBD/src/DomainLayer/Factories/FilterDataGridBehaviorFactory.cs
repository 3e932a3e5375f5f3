/*
 * Builds the data-grid behaviors for the RAM, network and remote variable pages. All of them get
 * the same filter specification, preferred variable type and allowed types held by the factory.
 * Each call creates a new behavior object.
 */
namespace ProgramRelayFBD.DomainLayer.Factories
{
    using System.Collections.Generic;
    using Jalmenex.ProgrammableRelay;

    internal sealed class FilterDataGridBehaviorFactory : IDataGridBehaviorProvider
    {
        private readonly VariableType _preferVariableType;
        private readonly IReadOnlyList<VariableType> _allowedVariableTypes;
        private readonly DomainTemplates.ISpecification<BaseVariableInfo> _specification;

        public FilterDataGridBehaviorFactory(VariableType preferVariableType, DomainTemplates.ISpecification<BaseVariableInfo> specification, IEnumerable<VariableType> allowedVariableTypes)
        {
            _preferVariableType = preferVariableType;
            // Copies the allowed types into a list of its own, so later changes to the caller's
            // sequence don't alter what the behaviors receive; the sequence is enumerated once
            // here.
            _allowedVariableTypes = new List<VariableType>(allowedVariableTypes);
            _specification = specification;
        }

        public DataGridBaseBehavior GetRamVariablesPageBehavior()
        {
            return new DataGridBehavior(_specification, _preferVariableType, _allowedVariableTypes);
        }

        public NetworkDataGridBaseBehavior GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions)
        {
            // With no preferred type (VariableType.None) the network page gets no behavior and the
            // caller receives null.
            return _preferVariableType == VariableType.None ? null : new NetworkDataGridBehavior(storageDescriptions, _specification, _preferVariableType, _allowedVariableTypes);
        }

        public DataGridBaseBehavior GetRemoteVariablesPageBehavior()
        {
            return new RemoteDataGridBehavior(_specification, _preferVariableType, _allowedVariableTypes);
        }
    }
}
