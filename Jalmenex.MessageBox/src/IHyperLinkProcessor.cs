namespace Jalmenex.MessageBox
{
    /// <summary>
    /// Handles a click on a link in the text of a message.
    /// </summary>
    public interface IHyperLinkProcessor
    {
        void Handle(string uri);
    }
}
