/*
 * Popup presenter for information messages that wires the view model's two commands. "Don't show
 * again" appends the message's GUID to the banners history file and closes the popup. Opening a
 * link hands the link text to the process-start service. Both services are required, and the
 * constructor rejects null for them and for the view model.
 */
using CommunityToolkit.Mvvm.Input;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class InformationMessagePresenter : BasePopupMessagePresenter
    {
        private readonly IWriteToFileService _writeToFileService;
        private readonly IStartProcessService _startProcessService;

        internal InformationMessagePresenter(ApplicationLayer.Interfaces.IPopupMessageView view,
            InformationMessageViewModel viewModel, ITimer timer, TimeSpan messageTime,
            IWriteToFileService writeToFileService, IStartProcessService startProcessService)
            : base(view, viewModel, timer, messageTime)
        {
            _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
            _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));

            // The view model has already gone to the base constructor; this check guards the
            // command assignments below.
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            viewModel.NotShowAgainCommand = new AsyncRelayCommand<Guid>(NotShowAgain);
            viewModel.OpenLinkCommand = new RelayCommand<string>(OpenLink);
        }

        private async Task NotShowAgain(Guid uidMessage)
        {
            try
            {
                // Writes one line holding the GUID. Any failure is swallowed, so the popup still
                // closes in finally even if the history file cannot be written.
                await _writeToFileService.AppendAsync(Enumerable.Repeat(uidMessage.ToString(), 1),
                    JalmenexLogicFolderPath.BannersHistoryPath);
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                View.Close();
            }
        }

        private void OpenLink(string link)
        {
            // The link string is passed on unchanged, with no check of its form.
            _startProcessService.StartProcess(link);
        }
    }
}
