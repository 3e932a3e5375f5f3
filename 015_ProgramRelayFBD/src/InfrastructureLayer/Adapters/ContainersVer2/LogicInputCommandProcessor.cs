/*
 * Handles logic-input commands as one link in a chain of command processors, and the optional next
 * processor is passed to the base class. HandleCommand casts the command to dynamic, so the When
 * overload that matches the command's runtime type is chosen while the program runs. Most
 * overloads query the external visualization host and convert its variable data through
 * VariableTranslator before wrapping it in a result message. DisplayWarningCommand instead shows a
 * message box through the messenger.
 */
using CommandProcessor;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Criteria;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    internal sealed class LogicInputCommandProcessor : BaseCommandProcessor
    {
        private readonly IExternalVisualizationHost _host;
        private readonly IShowingMessage _messenger;

        public LogicInputCommandProcessor(IExternalVisualizationHost host, IShowingMessage messenger, BaseCommandProcessor next = null)
            : base(next)
        {
            _host = host;
            _messenger = messenger;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            try
            {
                // If no When overload accepts the runtime type, the binder throws
                // RuntimeBinderException, which is caught below.
                return When((dynamic)command);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // The binder error is replaced with UnhandledCommandException so callers get the
                // command back rather than a binder error.
                throw new UnhandledCommandException(command);
            }
        }

        private CommandResult When(GetVariableDescriptorCommand command)
        {
            return new GetVariableDescriptorResult(
                VariableTranslator.To(_host.GetVariableDescriptor(command.VariableUniqueId)));
        }

        private CommandResult When(SelectVariableCommand command)
        {
            var currentVariable = _host.GetVariableDescriptor(command.CurrentVariableId);
            // The command must carry at least one VariableTypeCriteria, otherwise this throws;
            // when there are several, only the first is used.
            var criteria = command.Criteria.OfType<VariableTypeCriteria>()
                .FirstOrDefault() ?? throw new InvalidOperationException();
            var variableType = VariableTranslator.From(criteria.VariableType);
            // The `as` cast passes null to the host when the current descriptor is not a
            // BaseVariableInfo.
            return new SelectVariableResult(VariableTranslator.To(_host.SelectVariable(variableType, currentVariable as BaseVariableInfo)));
        }

        private CommandResult When(SelectVariablesCommand command)
        {
            var currentVariable = _host.GetVariableDescriptor(command.CurrentVariableId);
            // Every VariableTypeCriteria adds one type to the filter, so a command with no such
            // criteria passes an empty filter.
            var filterVariableTypes = command.Criteria.OfType<VariableTypeCriteria>()
                .Select(item => VariableTranslator.From(item.VariableType));
            return new SelectVariablesResult(_host.SelectVariables(filterVariableTypes, currentVariable).Select(VariableTranslator.To));
        }

        private CommandResult When(DisplayWarningCommand command)
        {
            // Only the exception's message text is shown, with a single OK button and an
            // exclamation image.
            _messenger.ShowMessage(command.Exception.Message, MessageBoxButtons.OK,
                JalmenexSystemImages.Exclamation, null, null, null);
            return SuccessfulResult.Instance;
        }
    }
}
