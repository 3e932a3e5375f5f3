/*
 * Declares starting an async callback with a TimeSpan period, stopping scheduling, and stopping
 * while awaiting the current run.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveTimer
{
    void Start(TimeSpan period, Func<Task> callback);

    void StopScheduling();

    Task StopSchedulingAndWaitCurrentAsync();
}
