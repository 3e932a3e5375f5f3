/*
 * Declares two void switches, one keyed by a function Guid and one by a function block Guid.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation;

public interface ISwitchToSimulationModeService
{
    void SwitchFunctionToSimulationMode(Guid functionId);

    void SwitchFunctionBlockToSimulationMode(Guid functionBlockId);
}
