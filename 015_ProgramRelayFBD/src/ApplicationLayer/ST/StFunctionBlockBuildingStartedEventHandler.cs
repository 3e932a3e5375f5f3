/*
 * Handles the start of a function block build by forwarding the event's element and program,
 * together with the compiled-network repository, to a build service. The constructor composes that
 * service itself rather than taking it injected: BuildFunctionBlockElementService, given both
 * function block repositories, is wrapped in AddScrollToFunctionBlockCommand. Every Build call
 * goes through that wrapper.
 */
using DomainTemplates;

using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST;


public sealed class StFunctionBlockBuildingStartedEventHandler : IDomainEventHandler<FunctionBlockBuildingStartedEvent>
{
    private readonly IBuildFunctionBlockElementService      _analyzeElement;
    private readonly ICompiledProgramNetworkRepository _compiledFunctionRepository;

    public StFunctionBlockBuildingStartedEventHandler( IFunctionBlockRepository    functionBlockRepo,
                                                       ICompiledProgramNetworkRepository compiledFunctionRepository,
                                                       ISystemFunctionBlockRepository systemFunctionBlockRepo )
    {
        _analyzeElement              = new AddScrollToFunctionBlockCommand( new BuildFunctionBlockElementService( functionBlockRepo,
                                                                                                      systemFunctionBlockRepo ) );
        _compiledFunctionRepository = compiledFunctionRepository;
    }


    public void Handle( FunctionBlockBuildingStartedEvent ev )
    {
        _analyzeElement.Build( ev.Element, ev.Program, _compiledFunctionRepository );
    }
}
