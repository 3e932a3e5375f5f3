/*
 * Holds an update message's title, text and link as read-only values, all set once by the
 * constructor.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    public class UpdateMessageItem
    {
        public string Title { get; }

        public string Message { get; }

        public string Link { get; }

        public UpdateMessageItem(string title, string message, string link)
        {
            Title = title;
            Message = message;
            Link = link;
        }
    }
}
