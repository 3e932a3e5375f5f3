/*
 * Navigates to one recorded place where a function is called from another program unit.
 * FromFunctionUsage checks the ids and pairs the translated usage with a query for the called
 * function's usages. Execute confirms the usage is still among the query's results, focuses or
 * opens the calling unit's editor, and sends ShowFunctionUsageCommand for it.
 */
using System;
using System.Linq;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ExternalInterfaces;
using STContext.Messages.Commands;
using STContext.Messages;
using STContext.Messages.CommandResults;
using FunctionUsage = ProgramRelayFBD.DomainLayer.ST.FunctionUsage;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ShowUsageInOtherFunctionCommand : ICommand
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly CompilationUnitUsage _usage;
		private readonly IEditCalledProgramElementService _editCalledProgramElementService;
		private readonly Command _getUsagesCommand;

		private ShowUsageInOtherFunctionCommand(ICommandProcessor stContextProcessor,
												IMainPresenter mainPresenter,
												IEditCalledProgramElementService editCalledProgramElementService,
												CompilationUnitUsage usage,
												Command getUsagesCommand)
		{
			_usage = usage;
			_getUsagesCommand = getUsagesCommand;
			_stContextProcessor = stContextProcessor;
			_mainPresenter = mainPresenter;
			_editCalledProgramElementService = editCalledProgramElementService;
		}

		internal static ShowUsageInOtherFunctionCommand FromFunctionUsage(FunctionUsage usage, 
																		  Guid calledProgramElementUId,
																		  ICommandProcessor stContextProcessor,
																		  IMainPresenter mainPresenter, 
																		  IEditCalledProgramElementService editCalledProgramElementService)
		{
			// An empty called-function id is refused, and so is one equal to the usage's own
			// function id.
			if (calledProgramElementUId == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(calledProgramElementUId));
			}

			if (calledProgramElementUId == usage.FunctionUId)
			{
				throw new InvalidOperationException();
			}
			return new ShowUsageInOtherFunctionCommand(stContextProcessor,
													   mainPresenter,
													   editCalledProgramElementService,
													   StContextTranslator.To(usage),
													   new GetFunctionUsagesCommand(calledProgramElementUId));
		}

		public void Execute()
		{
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

			// When no tab is active for the calling unit, it is opened as a function through
			// EditByFunctionId with the default selection.
			if (_mainPresenter.ActivateTabByCalledProgramElementId(_usage.UnitUId) == null)
			{
				_editCalledProgramElementService.EditByFunctionId(_usage.UnitUId, default(TextSelectionData));
			}

			// This is sent after the tab step, so the usage is shown in the unit just focused or
			// opened; a failed result is rethrown as an exception.
			var command = new ShowFunctionUsageCommand(_usage);
			_stContextProcessor.Handle(command).ThrowIfCommandExecutedWithException();
		}
	}
}
