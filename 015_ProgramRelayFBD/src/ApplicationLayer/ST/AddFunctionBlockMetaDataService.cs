/*
 * Turns a boundary FunctionBlockMetaData into the domain FunctionBlockMetaData, stores it through
 * the injected repository and then raises a project-modified event. The repository is the only
 * state the service holds.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ST
{

    internal sealed class AddFunctionBlockMetaDataService : IAddFunctionBlockMetaDataService
    {
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;

        public AddFunctionBlockMetaDataService(IFunctionBlockMetaDataRepository functionBlockMetaDataRepo)
        {
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo ?? throw new ArgumentNullException(nameof(functionBlockMetaDataRepo));
        }

        public void Add(FunctionBlockMetaData data)
        {
            // Pairs each variable name with the description at the same index.
            // VariableDescriptions needs at least as many entries as VariableNames, or indexing
            // throws once the lazy sequence is enumerated.
            var variables = data.VariableNames.Select((item, i) => new VariableMetaData(item, data.VariableDescriptions[i])); ;
            var metaData = new DomainLayer.ST.MetaData.MetaData(data.Description, data.Author, data.GroupName, variables);
            var item = new DomainLayer.ST.MetaData.FunctionBlockMetaData(data.FunctionBlockUniqueId, metaData);
            _functionBlockMetaDataRepo.Store(item);

            DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
        }
    }
}
