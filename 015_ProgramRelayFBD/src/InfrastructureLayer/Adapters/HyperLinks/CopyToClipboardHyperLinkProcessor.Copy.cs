/*
 * Hyperlink handler that puts a fixed text, given at construction, on the Windows clipboard.
 */
using Jalmenex.MessageBox;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;

public class CopyToClipboardHyperLinkProcessor : IHyperLinkProcessor
{
    private readonly string _copyContent;

    public CopyToClipboardHyperLinkProcessor(string copyContent)
    {
        _copyContent = copyContent;
    }

    /// <summary>
    /// The uri argument is ignored, so every link routed here copies the same text.
    /// </summary>
    public void Handle(string uri)
    {
        Clipboard.SetText(_copyContent);
    }
}
