/*
 * Opens an existing ST function or function block in an editor tab, optionally with a text
 * selection. Each method checks that the element exists in its repository, loads it and asks the
 * password service for access. It then sends an open command carrying the selection's start and
 * end line and column to the ST command processor. It confirms that the result names the same
 * element and then adds a tab titled from the resource format and the element's name.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;
using System;
using System.Windows;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.ST;
using DomainFunctionBlockRepository =
    ProgramRelayFBD.DomainLayer.ST.IFunctionBlockRepository;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class EditCalledProgramElementService: IEditCalledProgramElementService
    {
        private readonly ICommandProcessor _stCommandProcessor;
        private readonly IMainPresenter _mainPresenter;
        private readonly IFunctionRepository _functionRepository;
        /// <summary>
        /// The alias selects the domain-layer function block repository interface, which supplies
        /// the Contains and LoadByUniqueId calls used below.
        /// </summary>
        private readonly DomainFunctionBlockRepository _functionBlockRepo;
        private readonly IWin32Window _parentWindow;
        private readonly ICheckProgramElementPasswordService _passwordService;

        public EditCalledProgramElementService(ICommandProcessor stCommandProcessor,
            IMainPresenter mainPresenter,
            IFunctionRepository functionRepo,
            DomainFunctionBlockRepository functionBlockRepo,
            IWin32Window parentWindow,
            ICheckProgramElementPasswordService passwordService)
        {
            _stCommandProcessor = stCommandProcessor;
            _mainPresenter = mainPresenter;
            _functionRepository = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _parentWindow = parentWindow;
            _passwordService = passwordService;
        }

        public void EditByFunctionId(Guid functionId, TextSelectionData textSelection = default)
        {
            // A missing function raises FunctionNotFoundException with the resource message rather
            // than returning quietly.
            if (!_functionRepository.Contains(functionId))
            {
                throw new FunctionNotFoundException(Resources.StFunctionElementNotExist);
            }

            var function = _functionRepository.LoadByUniqueId(functionId);

            // When the password check fails, the method returns without opening anything and
            // without an error; the parent window and main presenter are passed along for that
            // check.
            if (!_passwordService.CheckPasswordByFunctionId(functionId, _parentWindow, _mainPresenter))
            {
                return;
            }

            // The four selection coordinates are forwarded unchanged into the open command.
            CommandResult commandExecutionResult = _stCommandProcessor.Handle(
                new OpenFunctionCommand(function.UniqueId,
                    textSelection.StartLine,
                    textSelection.StartColumn,
                    textSelection.EndLine,
                    textSelection.EndColumn));
            commandExecutionResult.ThrowIfCommandExecutedWithException();

            var result = commandExecutionResult.As<OpenFunctionResult>();
            // A result for a different id raises InvalidOperationException, so a tab is never
            // added under the wrong element.
            if (result.FunctionId != function.UniqueId)
            {
                throw new InvalidOperationException();
            }

            _mainPresenter.AddNewTabByStCodeElement(function.UniqueId,
                result.Editor as UIElement, string.Format(Resources.ST_FunctionEditor, function.Name));
        }

        /// <summary>
        /// Same flow as EditByFunctionId, using the block repository, the block open command and
        /// the function block title format.
        /// </summary>
        public void EditByFunctionBlockId(Guid functionBlockId, TextSelectionData textSelection = default)
        {
            if (!_functionBlockRepo.Contains(functionBlockId))
            {
                throw new FunctionBlockNotFoundException(Resources.StFunctionBlockElementNotExist);
            }

            // Despite its name, function holds the loaded function block.
            var function = _functionBlockRepo.LoadByUniqueId(functionBlockId);

            if (!_passwordService.CheckPasswordByFunctionBlockId(functionBlockId, _parentWindow, _mainPresenter))
            {
                return;
            }

            CommandResult commandExecutionResult = _stCommandProcessor.Handle(
                new OpenFunctionBlockCommand(function.UniqueId,
                    textSelection.StartLine,
                    textSelection.StartColumn,
                    textSelection.EndLine,
                    textSelection.EndColumn));
            commandExecutionResult.ThrowIfCommandExecutedWithException();

            var result = commandExecutionResult.As<OpenFunctionBlockResult>();
            if (result.FunctionBlockId != function.UniqueId)
            {
                throw new InvalidOperationException();
            }

            _mainPresenter.AddNewTabByStCodeElement(function.UniqueId,
                result.Editor as UIElement, string.Format(Resources.ST_FunctionBlockEditor, function.Name));
        }
    }
}
