/*
 * Function counterpart of the function-block scheme command. Execute refuses an element without a
 * drawing, scrolls to the function element, selects only that element in every drawing view of the
 * project document, and then refreshes the views.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System.Linq;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using DomainLayer.Commands;
using DomainLayer.SchemeModels.Elements;
using global::Nevron.Diagram.WinForm;

public sealed class ShowFunctionUsageOnSchemeCommand : ICommand
{
	private readonly StFunctionElement _stFunctionElement;

 	private readonly DrawingDocument _projectDocument;

 	private readonly ICommandAsyncProcessor<ScrollToElementCommand> _scrollToElementCommandProcessor;

	public ShowFunctionUsageOnSchemeCommand(StFunctionElement stFunctionElement, DrawingDocument projectDocument, ICommandAsyncProcessor<ScrollToElementCommand> scrollToElementCommandProcessor)
	{
		_stFunctionElement = stFunctionElement;
		_projectDocument = projectDocument;
		this._scrollToElementCommandProcessor = scrollToElementCommandProcessor;
	}

	public void Execute()
	{
		// Without a drawing there is nothing to navigate to, so UsageNotExistException is thrown
		// and no view changes.
		if (_stFunctionElement.Drawing == null)
		{
			throw new UsageNotExistException();
		}

		this._scrollToElementCommandProcessor.Handle(new ScrollToElementCommand(_stFunctionElement), default(CancellationToken));
		
		// OfType skips any view of the document that is not an NDrawingView.
		foreach (var drawingView in _projectDocument.Views.OfType<NDrawingView>())
		{
			drawingView.Selection.SingleSelect(_stFunctionElement);
		}

		// The refresh runs once, after every view's selection has been changed.
		_projectDocument.SmartRefreshAllViews();
	}
}
