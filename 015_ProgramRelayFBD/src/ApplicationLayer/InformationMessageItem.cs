/*
 * Read-only message record holding an identifier, an ordering number, the text, a Link with its
 * NameLink, and a MessageTime value, all set once in the constructor.
 */
namespace ProgramRelayFBD.ApplicationLayer;

public class InformationMessageItem
{
    public Guid Uid { get; }
    public int Order { get; }
    public string Message { get; }
    public string NameLink { get; }
    public string Link { get; }
    public int MessageTime { get; }

    public InformationMessageItem(Guid uid, int order, string message, string nameLink, string link, int messageTime)
    {
        Uid = uid;
        Order = order;
        Message = message;
        NameLink = nameLink;
        Link = link;
        MessageTime = messageTime;
    }
}
