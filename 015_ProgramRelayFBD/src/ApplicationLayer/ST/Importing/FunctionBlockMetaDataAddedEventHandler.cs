/*
 * Handles the event raised when function-block metadata is added, by moving that metadata under
 * the unique id of the block the event names. It finds the block by the event's modification label
 * and the existing metadata by the event's old unique id. It then stores a copy keyed by the
 * block's UniqueId and removes the record under the old id. If either lookup finds nothing it
 * throws before anything is written, and it returns a completed task.
 */
using System;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST.Importing
{
    internal class FunctionBlockMetaDataAddedEventHandler :
        IDomainEventAsyncHandler<FunctionBlockMetaDataAdded>
    {
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;

        private readonly IFunctionBlockRepository _functionBlockRepo;

        public FunctionBlockMetaDataAddedEventHandler(
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo, 
            IFunctionBlockRepository functionBlockRepo)
        {
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo;
            _functionBlockRepo = functionBlockRepo;
        }

        public Task Handle(FunctionBlockMetaDataAdded ev)
        {
            var fb =
                _functionBlockRepo.LoadByModificationLabel(ev.FunctionBlockModificationLabel) ??
                throw new InvalidOperationException();

            var oldMetaData =
                _functionBlockMetaDataRepo.LoadByFunctionBlockUId(ev.FunctionBlockUId) ??
                throw new InvalidOperationException();

            // The copy constructor carries over the loaded metadata, and the initializer then
            // replaces only its FunctionBlockUniqueId with the loaded block's id.
            var metData = new FunctionBlockMetaData(oldMetaData)
            {
                FunctionBlockUniqueId = fb.UniqueId
            };

            // Storing before removing means that if Store throws, Remove is skipped and the old
            // record is kept.
            _functionBlockMetaDataRepo.Store(metData);

            _functionBlockMetaDataRepo.RemoveByFunctionBlockUId(ev.FunctionBlockUId);

            return Task.CompletedTask;
        }
    }
}
