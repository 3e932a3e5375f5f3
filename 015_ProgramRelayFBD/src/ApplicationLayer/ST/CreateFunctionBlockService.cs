/*
 * Creates a new function block by sending a command to the ST context processor and opens its
 * editor in a new main-window tab titled from the editor resource format.
 */
using System.Windows;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class CreateFunctionBlockService
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IMainPresenter _mainPresenter;

        public CreateFunctionBlockService(ICommandProcessor stContextProcessor, IMainPresenter mainPresenter)
        {
            _stContextProcessor = stContextProcessor;
            _mainPresenter = mainPresenter;
        }

        public void Create()
        {
            CommandResult commandExecutionResult = _stContextProcessor.Handle(new CreateFunctionBlockCommand());
            commandExecutionResult.ThrowIfCommandExecutedWithException();
            
            var result = commandExecutionResult.As<CreateFunctionBlockResult>();
            // An empty Guid as the returned id counts as failure and raises
            // InvalidOperationException before any tab is added.
            if (result.FunctionBlockUniqueId == default)
            {
                throw new System.InvalidOperationException();
            }

            // The editor is cast with as, so an editor that is not a UIElement arrives as null.
            _mainPresenter.AddNewTabByStCodeElement(result.FunctionBlockUniqueId, result.Editor as UIElement,
                string.Format(Resources.ST_FunctionBlockEditor, result.Title));
        }
    }
}
