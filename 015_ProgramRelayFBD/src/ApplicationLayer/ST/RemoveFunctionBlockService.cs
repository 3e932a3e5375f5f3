/*
 * Deletes a function block from the library, starting from its library master node, and asks the
 * user first if the block is in use. The node must hold exactly one function-block element, and
 * that element's id selects the block. The usages found in the project document decide whether the
 * confirmation dialog is shown. The ST context must accept the remove command before anything else
 * is dropped: then the block, its metadata, the library node and any open editor tab go. Finally
 * the project is flagged as modified and its program is marked for update.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using DomainLayer.ST;
using DomainTemplates;
using STContext.Messages.Commands;

public class RemoveFunctionBlockService
{
	private readonly CommandProcessor.ICommandProcessor _stContextProcessor;
	private readonly SchemeEditor.IMainPresenter _mainPresenter;
	private readonly IFunctionBlockRepository _functionBlockRepository;
	private readonly IFunctionBlockMetaDataRepository _fbMetaDataRepo;

	public RemoveFunctionBlockService(CommandProcessor.ICommandProcessor stContextProcessor,
		SchemeEditor.IMainPresenter mainPresenter, IFunctionBlockRepository functionBlockRepository,
		IFunctionBlockMetaDataRepository fbMetaDataRepo)
	{
		this._stContextProcessor = stContextProcessor ?? throw new ArgumentNullException("stContextProcessor");
		this._mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
		this._functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException("functionBlockRepository");
		this._fbMetaDataRepo = fbMetaDataRepo;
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
		// SingleOrDefault returns null when the master holds no function-block element, which
		// becomes InvalidOperationException below; it throws on its own when the master holds more
		// than one.
		var element = node.Nodes.OfType<DomainLayer.SchemeModels.Elements.StFunctionBlockElement>().SingleOrDefault();
		if (element == null)
		{
			throw new InvalidOperationException();
		}

		var uid = element.FunctionBlockUId;
		var functionBlock = _functionBlockRepository.LoadByUniqueId(uid) ?? throw new InvalidOperationException();
		try
		{
			// The whole usage sequence for projectDocument is counted, and any count above zero
			// marks the block as in use.
			var hasUsages = System.Linq.Enumerable.Count(findUsagesService.FindByFunctionBlock(functionBlock, projectDocument)) > 0;
			// If the block is in use and the dialog returns anything but OK, the method returns
			// with nothing removed; an unused block skips the dialog.
			if (hasUsages && libraryPresenter.ShowFunctionBlockUsedDialog() != DialogResult.OK)
			{
				return;
			}

			// The ST context gets the remove command first, so a failure there leaves the
			// repositories, the library and the tabs untouched.
			this._stContextProcessor.Handle(new RemoveFunctionBlockCommand(uid))
				.ThrowIfCommandExecutedWithException();
		}
		catch (ContractException endCommandException)
		{
			// A ContractException is rethrown as InvalidOperationException carrying only the
			// innermost exception's message.
			throw new InvalidOperationException(endCommandException.GetBaseException().Message);
		}
		_functionBlockRepository.RemoveById(uid);
		_fbMetaDataRepo.RemoveByFunctionBlockUId(uid);
		libraryPresenter.RemoveNodeFromLibraryDocument(node, libraryDocument);

		// The editor tab keyed by the block's id is closed along with the library entry.
		this._mainPresenter.RemoveTabByStCodeElementId(uid);

		DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
		projectDocument.SetNeedUpdateProgram();
	}
}
