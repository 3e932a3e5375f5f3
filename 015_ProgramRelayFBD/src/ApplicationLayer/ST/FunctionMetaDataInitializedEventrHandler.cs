/*
 * Replaces the stored function metadata with the set carried by the initialization event.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class FunctionMetaDataInitializedEventrHandler : IDomainEventHandler<FunctionMetaDataInitialized>
    {
        private readonly IFunctionMetaDataRepository _functionMetaDataRepo;

        public FunctionMetaDataInitializedEventrHandler(IFunctionMetaDataRepository functionMetaDataRepo)
        {
            _functionMetaDataRepo = functionMetaDataRepo;
        }

        public void Handle(FunctionMetaDataInitialized ev)
        {
            // Clearing first means the repository ends up with exactly the event's metadata, not a
            // merge with earlier entries; an empty event leaves it empty.
            _functionMetaDataRepo.Clear();

            foreach (var metaData in ev.MetaDatas)
            {
                _functionMetaDataRepo.Store(metaData);
            }
        }
    }
}
