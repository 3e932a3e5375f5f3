/*
 * Puts the text fixed at construction on the Windows clipboard whenever a hyperlink is handled,
 * ignoring the link's own argument.
 */
using System.Windows.Forms;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks
{
    public class CopyToClipboardHyperLinkProcessor : IHyperLinkProcessor
    {
	    private readonly string _copyContent;

	    public CopyToClipboardHyperLinkProcessor(string copyContent)
	    {
		    _copyContent = copyContent;
	    }

		public void Handle(string _)
	    {
		    Clipboard.SetText(_copyContent);
	    }
    }
}
