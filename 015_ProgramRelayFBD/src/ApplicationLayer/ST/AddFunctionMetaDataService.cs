/*
 * Builds the domain FunctionMetaData from the boundary object, including the function's output
 * description, stores it in the function metadata repository and raises a project-modified event.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ST
{

    internal class AddFunctionMetaDataService : IAddFunctionMetaDataService
    {
        private readonly IFunctionMetaDataRepository _functionMetaDataRepo;

        public AddFunctionMetaDataService(IFunctionMetaDataRepository functionMetaDataRepo)
        {
            _functionMetaDataRepo = functionMetaDataRepo;
        }

        public void Add(FunctionMetaData data)
        {
            // Names and descriptions are matched by index, so VariableDescriptions must be at
            // least as long as VariableNames, or enumerating the sequence throws.
            var variables = data.VariableNames.Select((item, i) => new VariableMetaData(item, data.VariableDescriptions[i])); ;
            var metaData = new DomainLayer.ST.MetaData.MetaData(data.Description, data.Author, data.GroupName, variables);
            var item = new DomainLayer.ST.MetaData.FunctionMetaData(data.FunctionUniqueId, metaData, data.OutputDescription);
            _functionMetaDataRepo.Store(item);

            DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
        }
    }
}
