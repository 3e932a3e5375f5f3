/*
 * Function counterpart of the function-block refresh command. Each Execute reloads the function by
 * its stored unique id, titles the presenter with the function's name and returns the usages that
 * the find service reports in the project document.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using DomainLayer.ST;
using SchemeEditor;

public sealed class RefreshFunctionUsagesCommand : IRefreshUsagesCommand
{
	private readonly IFindCalledProgramElementUsagesService _findUsagesService;

	private readonly Guid _functionUId;

	private readonly DrawingDocument _projectDocument;

	private readonly IFunctionRepository _codeElementRepository;

	public RefreshFunctionUsagesCommand(IFindCalledProgramElementUsagesService findUsagesService, Guid functionUId,
		DrawingDocument projectDocument, IFunctionRepository codeElementRepository)
	{
		_findUsagesService = findUsagesService;
		_functionUId = functionUId;
		_projectDocument = projectDocument;
		_codeElementRepository = codeElementRepository;
	}

	public System.Collections.Generic.IEnumerable<UsageData> Execute(IUsagesPanelPresenter presenter)
	{
		var function = _codeElementRepository.LoadByUniqueId(this._functionUId);
		// A missing function yields the plain title and an empty sequence, so refreshing a panel
		// for an unknown id does not throw.
		if (function == null)
		{
			presenter.PanelTitle = Properties.Resources.StFunctionUsages;
			return System.Linq.Enumerable.Empty<UsageData>();
		}
		presenter.PanelTitle = $"{Properties.Resources.StFunctionUsages} {function.Name}";
		return this._findUsagesService.FindFunctionUsageForObservation(function, _projectDocument);
	}
}
