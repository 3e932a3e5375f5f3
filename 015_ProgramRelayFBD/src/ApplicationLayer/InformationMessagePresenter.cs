/*
 * Presents an information popup and wires its view model's two commands. One command records the
 * message id in the banners history file and closes the popup; the other opens a web link through
 * the start-process service. The view, timer and display time go to the base presenter.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System;

namespace ProgramRelayFBD.ApplicationLayer;

internal class InformationMessagePresenter : BasePopupMessagePresenter
{
    private readonly IWriteToFileService _writeToFileService;
    private readonly IStartProcessService? _startProcessService;

    internal InformationMessagePresenter(IPopupMessageView view, InformationMessageViewModel viewModel, 
        ITimer timer,
        TimeSpan messageTime,
        IWriteToFileService writeToFileService,
        IStartProcessService? startProcessService)
        : base(view, viewModel, timer, messageTime)
    {
        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
        _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));

        if (viewModel == null)
            throw new ArgumentNullException(nameof(viewModel));

        // The commands are assigned after construction, which is why the view model exposes them
        // as settable properties.
        viewModel.NotShowAgainCommand = new CommunityToolkit.Mvvm.Input.AsyncRelayCommand<Guid>(NotShowAgain);
        viewModel.OpenLinkCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(OpenLink);
    }

    private async System.Threading.Tasks.Task NotShowAgain(Guid uidMessage)
    {
        try
        {
            // The id is appended as text, and a failed write is ignored.
            await _writeToFileService.AppendAsync(new[] { uidMessage.ToString() },
                JalmenexLogicFolderPath.BannersHistoryPath);
        }
        catch (Exception)
        {
        }
        finally
        {
            // Closing sits in finally, so the popup closes whether or not the id was saved.
            View.Close();
        }
    }

    private void OpenLink(string? link)
    {
        // Only absolute http or https addresses are opened. A null, relative or other-scheme link,
        // such as a file path, is silently ignored.
        if (!Uri.TryCreate(link, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            return;

        _startProcessService.StartProcess(uri.AbsoluteUri);
    }

}
