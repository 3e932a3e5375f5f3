/*
 * Handles the event raised when function metadata is added, by moving that metadata under the
 * unique id of the function the event names. It loads the function by modification label and the
 * metadata by the old unique id, and throws InvalidOperationException if either is missing. It
 * then stores a copy carrying the function's id, deletes the record under the old id, and returns
 * a completed task.
 */
using System;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST.Importing
{
    internal class FunctionMetaDataAddedEventHandler :
        IDomainEventAsyncHandler<FunctionMetaDataAdded>
    {
        private readonly IFunctionRepository _functionRepository;
        
        private readonly IFunctionMetaDataRepository _metaDataRepo;

        public FunctionMetaDataAddedEventHandler(IFunctionRepository functionRepository, 
            IFunctionMetaDataRepository metaDataRepo)
        {
            _functionRepository = functionRepository;
            _metaDataRepo = metaDataRepo;
        }

        public Task Handle(FunctionMetaDataAdded ev)
        {
            var fb =
                _functionRepository.LoadByModificationLabel(ev.FunctionModificationLabel) ??
                throw new InvalidOperationException();

            var metaData = _metaDataRepo.LoadByFunctionUId(ev.FunctionUId) ?? 
                           throw new InvalidOperationException();

            // Copies the old metadata and overrides only FunctionUniqueId.
            var newMetaData = new FunctionMetaData(metaData)
            {
                FunctionUniqueId = fb.UniqueId
            };

            _metaDataRepo.Store(newMetaData);

            // Runs only after Store returns, so a failed store leaves the original record in
            // place.
            _metaDataRepo.RemoveByFunctionUId(ev.FunctionUId);

            return Task.CompletedTask;
        }
    }
}
