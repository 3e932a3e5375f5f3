/*
 * Jumps to one function-block element on the scheme. It checks that the element is attached to a
 * drawing, then asks the scroll processor to bring it into view. Next it makes the element the
 * sole selection in every drawing view of the project document and finally refreshes all views.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System.Linq;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using DomainLayer.Commands;
using DomainLayer.SchemeModels.Elements;
using Nevron.Diagram.WinForm;

public sealed class ShowFunctionBlockUsageOnSchemeCommand : ICommand
{
	 private readonly StFunctionBlockElement _stFunctionBlockElement;

	 private readonly DrawingDocument _projectDocument;

	 private readonly ICommandAsyncProcessor<ScrollToElementCommand> _scrollToElementCommandProcessor;

	public ShowFunctionBlockUsageOnSchemeCommand(StFunctionBlockElement stFunctionBlockElement, DrawingDocument projectDocument, ICommandAsyncProcessor<ScrollToElementCommand> scrollToElementCommandProcessor)
	{
		_stFunctionBlockElement = stFunctionBlockElement;
		_projectDocument = projectDocument;
		this._scrollToElementCommandProcessor = scrollToElementCommandProcessor;
	}

	public void Execute()
	{
		// An element not attached to any drawing cannot be shown, so UsageNotExistException is
		// thrown before any scrolling or selection.
		if (_stFunctionBlockElement.Drawing == null)
		{
			throw new UsageNotExistException();
		}

		// The scroll request is sent with a default token, which is never cancelled.
		this._scrollToElementCommandProcessor.Handle(new ScrollToElementCommand(_stFunctionBlockElement), default(CancellationToken));
		
		foreach (var drawingView in _projectDocument.Views.OfType<NDrawingView>())
		{
			// SingleSelect replaces each view's current selection with this element alone.
			drawingView.Selection.SingleSelect(_stFunctionBlockElement);
		}

		_projectDocument.SmartRefreshAllViews();
	}
}
