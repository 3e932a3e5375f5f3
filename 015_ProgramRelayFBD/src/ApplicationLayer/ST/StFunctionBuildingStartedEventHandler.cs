/*
 * Forwards each function-building-started event's element and program, along with the
 * compiled-network repository, to a build service the constructor composes.
 * BuildFunctionElementService receives the function repository and is wrapped by
 * AddScrollToFunctionElementCommand, which the field holds through IBuildFunctionElementService,
 * so each Build call reaches the wrapper first.
 */
using DomainTemplates;

using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST;

/// <summary>
/// Событие начала анализа элемента кода в диаграмме
/// </summary>

public sealed class StFunctionBuildingStartedEventHandler : IDomainEventHandler<FunctionBuildingStartedEvent>
{
    private readonly IBuildFunctionElementService      _analizeFunctionElement;
    private readonly ICompiledProgramNetworkRepository _compiledFunctionRepository;

    public StFunctionBuildingStartedEventHandler( IFunctionRepository           codeElementRepository,
                                                  ICompiledProgramNetworkRepository compiledFunctionRepository )
    {
        _analizeFunctionElement = new AddScrollToFunctionElementCommand( new BuildFunctionElementService( codeElementRepository ) );
        _compiledFunctionRepository = compiledFunctionRepository;
    }

    public void Handle( FunctionBuildingStartedEvent ev )
    {
        _analizeFunctionElement.Build( ev.Element, ev.Program, _compiledFunctionRepository );
    }
}
