/*
 * One link in a chain of hyperlink command processors. A ScrollToElementCommand activates the tab
 * of the element's document and then awaits scrolling the canvas to that element. Any other
 * command is awaited on the next processor, or ignored when this link is the last in the chain.
 */
using ProgramRelayFBD.DomainLayer.Commands;
using Nevron.Diagram;
using System.Threading.Tasks;
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal class ScrollToElementCommandProcessor : ICommandAsyncProcessor<HyperLinkCommand>
    {
        private readonly IMainPresenter _mainPresenter;
        private readonly ICommandAsyncProcessor<HyperLinkCommand> _next;

        public ScrollToElementCommandProcessor(
            IMainPresenter mainPresenter,
            ICommandAsyncProcessor<HyperLinkCommand> next = null)
        {
            _mainPresenter = mainPresenter;
            _next = next;
        }

        public async Task Handle(HyperLinkCommand command, CancellationToken token = default)
        {
            if (command is not ScrollToElementCommand commandScrollTo)
            {
                if (_next is not null)
                {
                    await _next.Handle(command, token);
                }
                return;
            }

            var documentId = commandScrollTo.Element.Drawing.UniqueId;

            _mainPresenter.ActivateTabByDocumentId(documentId);

            await _mainPresenter.ScrollCanvasToNode(commandScrollTo.Element);
        }
    }
}
