/*
 * Immutable entry binding a toolbar command to its id and its toolbar name. A null command or
 * toolbar name throws ArgumentNullException; the id is not checked.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public sealed class SimulationToolbarCommandEntry
{
    public Guid CommandId { get; }

    public Nevron.UI.WinForm.Controls.NCommand Command { get; }

    public string ToolbarName { get; }

    public SimulationToolbarCommandEntry(Guid commandId, Nevron.UI.WinForm.Controls.NCommand command, string toolbarName)
    {
        CommandId = commandId;
        Command = command ?? throw new ArgumentNullException(nameof(command));
        ToolbarName = toolbarName ?? throw new ArgumentNullException(nameof(toolbarName));
    }
}
