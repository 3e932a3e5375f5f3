/*
 * Exposes a read-only enabled flag and a settable interval, registers an Action callback, and
 * offers Start, Stop and UpdateDueTime.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface ISimulationTimer
{
    bool TimerEnabled { get; }

    int TimerInterval { get; set; }

    void RegisterNewCallback(Action callback);

    void Start();
    
    void Stop();

    void UpdateDueTime();
}
