/*
 * Navigates the editor to one recorded place where a function or function block is called from
 * another program unit. A factory pairs the translated usage with a query for the called element's
 * usages. Execute re-runs that query and rejects the usage if it is no longer listed. It then
 * brings the calling unit's tab forward or opens it, and asks the ST context to show the usage.
 */
using System;
using System.Linq;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ExternalInterfaces;
using FunctionUsage = ProgramRelayFBD.DomainLayer.ST.FunctionUsage;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ShowUsageInOtherFunctionBlockCommand : ICommand
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly CompilationUnitUsage _usage;
		private readonly IEditCalledProgramElementService _editCalledProgramElementService;
		/// <summary>
		/// Query for the called element's usages; its runtime type also decides which show command
		/// Execute sends.
		/// </summary>
		private readonly Command _getUsagesCommand;

		private ShowUsageInOtherFunctionBlockCommand(
			CompilationUnitUsage usage,
			ICommandProcessor stContextProcessor,
			IMainPresenter mainPresenter,
			IEditCalledProgramElementService editCalledProgramElementService,
			Command getUsagesCommand)
		{
			_usage = usage;
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
			_editCalledProgramElementService = editCalledProgramElementService ?? throw new ArgumentNullException(nameof(editCalledProgramElementService));
			_getUsagesCommand = getUsagesCommand ?? throw new ArgumentNullException(nameof(getUsagesCommand));
		}

		internal static ShowUsageInOtherFunctionBlockCommand FromFunctionBlockUsage(FunctionBlockUsage usage, 
																					Guid calledProgramElementUId, 
																					ICommandProcessor stContextProcessor, 
																					IMainPresenter mainPresenter, 
																					IEditCalledProgramElementService editCalledProgramElementService)
		{
			// An empty id is refused, and so is an id equal to the usage's own block id: the
			// called element must differ from the block holding the call.
			if (calledProgramElementUId == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(calledProgramElementUId));
			}

			if (calledProgramElementUId == usage.FunctionBlockUId)
			{
				throw new InvalidOperationException();
			}

			return new ShowUsageInOtherFunctionBlockCommand(StContextTranslator.To(usage), 
															stContextProcessor, 
															mainPresenter, 
															editCalledProgramElementService, 
															new GetFunctionBlockUsagesCommand(calledProgramElementUId));
		}

		internal static ShowUsageInOtherFunctionBlockCommand FromFunctionUsage(FunctionUsage usage, 
																			   Guid calledProgramElementUId, 
																			   ICommandProcessor stContextProcessor,
																			   IMainPresenter mainPresenter, 
																			   IEditCalledProgramElementService editCalledProgramElementService)
		{
			if (calledProgramElementUId == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(calledProgramElementUId));
			}

			if (calledProgramElementUId == usage.FunctionUId)
			{
				throw new InvalidOperationException();
			}

			return new ShowUsageInOtherFunctionBlockCommand(StContextTranslator.To(usage), 
															stContextProcessor,
															mainPresenter, 
															editCalledProgramElementService,
															new GetFunctionUsagesCommand(calledProgramElementUId));
		}

		public void Execute()
		{
			// A failed query comes back as an exception; on success the result is read as the
			// units, lines and positions where the element is called.
			var usages = _stContextProcessor.Handle(_getUsagesCommand)
				                            .ThrowIfCommandExecutedWithException()
				                            .As<GetUnitUsagesResult>()
				                            .Usages;

			if (!usages.Any(item => Equals(item.UnitUId, _usage.UnitUId) &&
								    Equals(item.LineNumber, _usage.LineNumber) &&
				                    Equals(item.LinePosition, _usage.LinePosition)))
			{
				throw new UsageNotExistException();
			}

			// A null result means no open tab shows that unit, so its editor is opened with no
			// text selection before the usage is shown.
			if (_mainPresenter.ActivateTabByCalledProgramElementId(_usage.UnitUId) == null)
			{
				_editCalledProgramElementService.EditByFunctionBlockId(_usage.UnitUId, default(TextSelectionData));
			}

			// The type of the stored query picks the show command: the function factory leads to
			// ShowFunctionUsageCommand and the block factory to ShowFunctionBlockUsageCommand. The
			// throwing arm is not reached through these two factories.
			_stContextProcessor.Handle(_getUsagesCommand switch
			{
				GetFunctionUsagesCommand _     => new ShowFunctionUsageCommand(_usage),
				GetFunctionBlockUsagesCommand _ => new ShowFunctionBlockUsageCommand(_usage),
				_ => throw new NotSupportedException()
			}).ThrowIfCommandExecutedWithException();
		}
	}
}
