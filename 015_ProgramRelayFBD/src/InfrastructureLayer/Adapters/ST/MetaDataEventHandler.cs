/*
 * Receives events from the ST context and, for function and function block creation events,
 * translates the created item's metadata with StContextTranslator and hands it to the matching
 * add-metadata service. Handle is the single entry point; each When overload only translates and
 * forwards.
 */
using ProgramRelayFBD.ApplicationLayer.ST;
using CommandProcessor;
using STContext.Messages.Events;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class MetaDataEventHandler : IEventHandler
    {
        private readonly IAddFunctionMetaDataService _addFunctionMetaDataService;
        private readonly IAddFunctionBlockMetaDataService _addFunctionBlockMetaDataService;

        public MetaDataEventHandler(IAddFunctionMetaDataService addFunctionMetaDataService, IAddFunctionBlockMetaDataService addBlockMetaDataService)
        {
            _addFunctionMetaDataService = addFunctionMetaDataService;
            _addFunctionBlockMetaDataService = addBlockMetaDataService;
        }
        /// <summary>
        /// Dispatches on the event's runtime type; any other event type falls through the switch
        /// and is ignored without error.
        /// </summary>
        public void Handle(Event @event)
        {
            switch (@event)
            {
                case FunctionCreatedEvent ev:
                    When(ev);
                    break;
                case FunctionBlockCreatedEvent ev:
                    When(ev);
                    break;
            }
        }

        private void When(FunctionBlockCreatedEvent ev)
        {
            _addFunctionBlockMetaDataService.Add(StContextTranslator.From(ev.FunctionBlock.MetaData));
        }

        private void When(FunctionCreatedEvent ev)
        {
            _addFunctionMetaDataService.Add(StContextTranslator.From(ev.Function.MetaData));
        }
    }
}
