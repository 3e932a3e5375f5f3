/*
 * Opens the usages panel for a function or a function block chosen by unique id. Each method loads
 * the element from its repository and collects its usages in the project document through the find
 * service into a list. It then hands that list to the presenter, with a title made of the
 * localized caption followed by the element's name. Unlike the refresh commands, an unknown id
 * here is an error rather than an empty panel.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using System.Linq;
using DomainLayer.ST;
using SchemeEditor;

public sealed class ShowCalledProgramElementUsagesService : IShowCalledProgramElementUsagesService
{
	private readonly IFindCalledProgramElementUsagesService _findCalledProgramElementUsages;
	private readonly IFunctionRepository _functionRepository;
	private readonly IFunctionBlockRepository _functionBlockRepository;

	public ShowCalledProgramElementUsagesService(IFindCalledProgramElementUsagesService findCalledProgramElementUsages, IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository)
	{
		this._findCalledProgramElementUsages = findCalledProgramElementUsages ?? throw new ArgumentNullException(nameof(findCalledProgramElementUsages));
		this._functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		this._functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
	}

	public void ShowFunctionUsageByUniqueId(Guid functionUId, DrawingDocument projectDocument,
		IUsagesPanelPresenter usagesPanelPresenter)
	{
		// An id with no stored function throws InvalidOperationException before the panel is
		// touched.
		var function = _functionRepository.LoadByUniqueId(functionUId) ?? throw new InvalidOperationException();

		// ToList builds the full usage list before the presenter is called, so the panel receives
		// a complete list.
		var usages = _findCalledProgramElementUsages
			.FindFunctionUsageForObservation(function, projectDocument)
			.ToList();
		usagesPanelPresenter.ShowUsagesPanel($"{Properties.Resources.StFunctionUsages} {function.Name}", usages);
	}

	public void ShowFunctionBlockUsageByUniqueId(Guid functionBlockUId, DrawingDocument projectDocument,
		IUsagesPanelPresenter usagesPanelPresenter)
	{
		// The same rule applies to blocks: a missing block throws, and the panel is not shown.
		var functionBlock = _functionBlockRepository.LoadByUniqueId(functionBlockUId) ?? throw new InvalidOperationException();

		var usages = _findCalledProgramElementUsages
			.FindFunctionBlockUsageForObservation(functionBlock, projectDocument).ToList();
		usagesPanelPresenter.ShowUsagesPanel($"{Properties.Resources.StFunctionBlockUsages} {functionBlock.Name}",
			usages);
	}
}
