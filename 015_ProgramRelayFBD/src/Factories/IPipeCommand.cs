/*
 * A command that runs and passes strings to the callback it is given.
 */
using System;

namespace ProgramRelayFBD.Factories;

public interface IPipeCommand
{
    void Execute(Action<string> callback);
}
