/*
 * Removes a function from the library by the same steps as the function-block removal. It resolves
 * the single function element on the master node and checks the function's usages in the project
 * document. If the function is used, the user is asked to confirm. The remove command then goes to
 * the ST context, and only after that are the function, its metadata, the library node and its
 * editor tab deleted and the project flagged as modified.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using DomainLayer.ST;
using DomainTemplates;
using STContext.Messages.Commands;

public sealed class RemoveFunctionService
{
	private readonly CommandProcessor.ICommandProcessor _stContextProcessor;
	private readonly SchemeEditor.IMainPresenter _mainPresenter;
	private readonly IFunctionRepository _functionRepo;
	private readonly IFunctionMetaDataRepository _metaDataRepo;

	public RemoveFunctionService(CommandProcessor.ICommandProcessor stContextProcessor, SchemeEditor.IMainPresenter mainPresenter, IFunctionRepository functionRepo, IFunctionMetaDataRepository metaDataRepo)
	{
		this._stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
		this._mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
		this._functionRepo = functionRepo ?? throw new ArgumentNullException(nameof(functionRepo));
		this._metaDataRepo = metaDataRepo;
	}

	public void RemoveFromLibraryByNode(Nevron.Diagram.NMaster node, Nevron.Diagram.NLibraryDocument libraryDocument,
		DrawingDocument projectDocument,
		ILibraryPresenter libraryPresenter, IFindCalledProgramElementUsagesService findUsagesService)
	{

		if (node == null)
		{
			throw new ArgumentNullException(nameof(node));
		}
		if (libraryDocument == null)
		{
			throw new ArgumentNullException(nameof(libraryDocument));
		}
		// The query picks the master's function elements: zero elements give
		// InvalidOperationException from the null check, and more than one make SingleOrDefault
		// throw.
		var element = (from item in node.Nodes.OfType<DomainLayer.SchemeModels.Elements.StFunctionElement>()
		select item).SingleOrDefault() ?? throw new InvalidOperationException();
		var uid = element.FunctionUId;
		// The element's id must still resolve in the repository; a dangling id throws before any
		// usage search or dialog.
		var function = this._functionRepo.LoadByUniqueId(uid) ?? throw new InvalidOperationException();
		try
		{
			var hasUsages = System.Linq.Enumerable.Count(findUsagesService.FindByFunction(function, projectDocument)) > 0;
			// Declining the dialog for a used function returns early with nothing changed.
			if (hasUsages && libraryPresenter.ShowFunctionUsedDialog() != DialogResult.OK)
			{
				return;
			}
			this._stContextProcessor.Handle(new RemoveFunctionCommand(uid)).ThrowIfCommandExecutedWithException();
		}
		catch (ContractException ex)
		{
			// Contract failures reach callers as InvalidOperationException with only the innermost
			// message.
			throw new InvalidOperationException(ex.GetBaseException().Message);
		}

		// Local removal runs only after the ST context command has succeeded, and these calls sit
		// outside the try, so their exceptions propagate unwrapped.
		this._functionRepo.RemoveById(uid);
		this._metaDataRepo.RemoveByFunctionUId(uid);
		libraryPresenter.RemoveNodeFromLibraryDocument(node, libraryDocument);

		this._mainPresenter.RemoveTabByStCodeElementId(uid);

		DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
		projectDocument.SetNeedUpdateProgram();
	}


}
