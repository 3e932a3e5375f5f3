/*
 * Hyperlink handler that opens a document editor for links of the form "show document <guid>".
 * Links without that prefix are ignored, and any failure is reported in a message box owned by the
 * given window.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;

public sealed class ShowMacroEditorProcessor : IHyperLinkProcessor
{
    private readonly FormPresenter _mainPresenter;
    private readonly IWin32Window _owner;

    public ShowMacroEditorProcessor(FormPresenter mainPresenter, IWin32Window owner)
    {
        _mainPresenter = mainPresenter;
        _owner = owner;
    }

    public async void Handle(string uri)
    {
        const string ShowDocumentPrefix = "show document";
        // The prefix test is case-sensitive and culture-dependent, so any other link text returns
        // without doing anything.
        if (!uri.StartsWith(ShowDocumentPrefix))
            return;

        try
        {
            // A malformed id makes Guid.Parse throw FormatException, which the general
            // handler below reports.
            var documentId = Guid.Parse(uri.Replace(ShowDocumentPrefix, string.Empty).Trim());
            // Awaiting here lets exceptions from opening the editor reach the catch blocks below,
            // and messages the presenter passes back are shown as exclamation boxes.
            await _mainPresenter.ShowDocumentEditor(documentId, message =>
            {
                MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _owner);
            });
        }
        catch (AggregateException aex)
        {
            // Flattening nests all inner exceptions into one level, and only the message of the
            // deepest base exception is shown.
            MessageBoxEx.Show(aex.Flatten().GetBaseInnerException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _owner);
        }
        catch (Exception ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _owner);
        }
    }
}
