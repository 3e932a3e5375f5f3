/*
 * Builds the usages-panel content for one function block, identified by a unique id fixed at
 * construction. Each Execute reloads the block from the repository, sets the presenter's title and
 * returns the usages that the find service reports in the project document. Because the lookup
 * happens on every call, the same command can be run again to refresh the panel.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using DomainLayer.ST;
using SchemeEditor;

public sealed class RefreshFunctionBlockUsagesCommand : IRefreshUsagesCommand
{
	private readonly IFindCalledProgramElementUsagesService _findUsagesService;

	private readonly  Guid _functionBlockUId;

	private readonly  DrawingDocument _projectDocument;

	private readonly IFunctionBlockRepository _codeElementRepository;

	public RefreshFunctionBlockUsagesCommand(IFindCalledProgramElementUsagesService findUsagesService,
		Guid functionBlockUId, DrawingDocument projectDocument, IFunctionBlockRepository codeElementRepository)
	{
		_findUsagesService = findUsagesService;
		_functionBlockUId = functionBlockUId;
		_projectDocument = projectDocument;
		_codeElementRepository = codeElementRepository;
	}

	public System.Collections.Generic.IEnumerable<UsageData> Execute(IUsagesPanelPresenter presenter)
	{
		var functionBlock = _codeElementRepository.LoadByUniqueId(_functionBlockUId);
		// When no block loads for the id, the panel gets the plain title with no name and an empty
		// usage list, and no exception is thrown.
		if (functionBlock == null)
		{
			presenter.PanelTitle = Properties.Resources.StFunctionBlockUsages;
			return System.Linq.Enumerable.Empty<UsageData>();
		}
		presenter.PanelTitle = $"{Properties.Resources.StFunctionBlockUsages} {functionBlock.Name}";
		return this._findUsagesService.FindFunctionBlockUsageForObservation(functionBlock, _projectDocument);
	}
}
