/*
 * Domain event that carries a function scheme element together with the program code and
 * synchronization context that handlers receive when the function's build starts. The internal
 * constructor keeps creation inside this assembly.
 */
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionBuildingStartedEvent : DomainEvent
{
    public StFunctionElement Element { get; }
    public ProgramCode Program { get; }
    public ISynchronizationContext Context { get; }

    internal FunctionBuildingStartedEvent(StFunctionElement element, ProgramCode program, ISynchronizationContext context)
    {
        Element = element;
        Program = program;
        Context = context;
    }
}
