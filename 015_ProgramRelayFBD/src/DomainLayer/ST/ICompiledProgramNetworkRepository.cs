/*
 * Stores compiled program networks and looks them up, or checks whether one exists, by the id of
 * the called program element.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ST;

public interface ICompiledProgramNetworkRepository
{
    CompiledProgramNetwork LoadByCalledProgramElement(Guid calledProgramElementId);
    
    void Store(CompiledProgramNetwork compiledProgramNetwork);
    
    bool Contains(Guid calledProgramElementId);
}
