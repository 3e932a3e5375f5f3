/*
 * Creates a new ST function through the ST context command processor and opens its editor in a new
 * main-window tab, the same flow used for function blocks.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using STContext.Messages.Commands;
using System.Windows;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class CreateStFunctionService
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IMainPresenter _mainPresenter;

        internal CreateStFunctionService(ICommandProcessor stContextProcessor, IMainPresenter mainPresenter)
        {
            _stContextProcessor = stContextProcessor;
            _mainPresenter = mainPresenter;
        }

        public void Create()
        {
            CommandResult commandExecutionResult = _stContextProcessor.Handle(new CreateFunctionCommand());
            // Errors raised while handling the command are rethrown here, before the result is
            // read.
            commandExecutionResult.ThrowIfCommandExecutedWithException();
            
            var result = commandExecutionResult.As<CreateFunctionResult>();
            // A default Guid id is treated as a failed creation, and no tab is opened.
            if (result.FunctionUniqueId == default)
            {
                throw new System.InvalidOperationException();
            }

            _mainPresenter.AddNewTabByStCodeElement(result.FunctionUniqueId, result.Editor as UIElement,
                string.Format(Resources.ST_FunctionEditor, result.Title));
        }
    }
}
