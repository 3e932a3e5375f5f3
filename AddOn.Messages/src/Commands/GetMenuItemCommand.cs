using CommandProcessor;

namespace AddOn.Messages.Commands
{
    /// <summary>
    /// Asks an add-on for the menu item through which the user starts it.
    /// </summary>
    public sealed class GetMenuItemCommand : Command
    {
    }
}
