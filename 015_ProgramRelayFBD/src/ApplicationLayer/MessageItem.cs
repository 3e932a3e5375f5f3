/*
 * Holds a titled message tied to a target object, with optional hyperlink commands, and defines
 * when two such messages count as the same.
 */
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer;

public sealed class MessageItem
{
    private readonly object _target;
    public string Title { get; }
    public string Message { get; }
    public IEnumerable<HyperLinkCommand>? HyperLinkCommands { get; }

    public MessageItem(string title, string message, object target)
        : this(title, message, target, hyperLinkCommands: null)
    {
    }

    public MessageItem(string title, string message, object target,
        IEnumerable<HyperLinkCommand>? hyperLinkCommands)
    {
        Title = title;
        Message = message.Replace(Environment.NewLine, "<br/>"); // HTML-разметка
        HyperLinkCommands = hyperLinkCommands;
        _target = target;
    }

    /// <summary>
    /// Two items are equal when their title and converted message match under current-culture
    /// comparison and they refer to the very same target instance; hyperlink commands play no part.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not MessageItem item)
        {
            return false;
        }

        return string.Equals(Title, item.Title, StringComparison.CurrentCulture)
            && string.Equals(Message, item.Message, StringComparison.CurrentCulture)
            && _target == item._target;
    }
}
