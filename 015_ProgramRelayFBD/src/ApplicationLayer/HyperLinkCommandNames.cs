/*
 * Keeps one shared constant string that names a hyperlink command.
 */
namespace ProgramRelayFBD.ApplicationLayer;

public class HyperLinkCommandNames
{
    public const string EditMacroCommandName = "show document";
}
