/*
 * Replaces the stored function block metadata with the set carried by the initialization event.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class FunctionBlockMetaDataInitializedEventHandler : IDomainEventHandler<FunctionBlockMetaDataInitialized>
    {
        private readonly IFunctionBlockMetaDataRepository _fbMetaDataRepo;

        public FunctionBlockMetaDataInitializedEventHandler(IFunctionBlockMetaDataRepository fbMetaDataRepo)
        {
            _fbMetaDataRepo = fbMetaDataRepo;
        }

        public void Handle(FunctionBlockMetaDataInitialized ev)
        {
            // Clearing before storing makes the repository hold exactly the event's metadata
            // rather than a merge with older entries; an event with no metadata leaves it empty.
            _fbMetaDataRepo.Clear();

            foreach (var metaData in ev.MetaDatas)
            {
                _fbMetaDataRepo.Store(metaData);
            }
        }
    }
}
