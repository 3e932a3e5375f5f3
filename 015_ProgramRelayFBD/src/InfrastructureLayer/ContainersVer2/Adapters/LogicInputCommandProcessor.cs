/*
 * Answers incoming commands by dispatching each one at runtime to the When overload for its
 * concrete type. A type with no overload makes the runtime binder fail, which is rethrown as
 * UnhandledCommandException. Variable commands go through the visualization host, with descriptors
 * translated in both directions, and warnings are shown by the messenger.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.CommandResults;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    public sealed class LogicInputCommandProcessor : BaseCommandProcessor
    {
        private readonly IExternalVisualizationHost _host;
        private readonly IShowingMessage _messenger;

        public LogicInputCommandProcessor(IExternalVisualizationHost host, IShowingMessage messenger)
            : base(null)
        {
            _host = host;
            _messenger = messenger;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            try
            {
                // The dynamic cast chooses the overload from the runtime type; the private
                // overloads are reachable because binding happens from inside this class.
                return When((dynamic)command);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                throw new UnhandledCommandException(command);
            }
        }

        private CommandResult When(GetVariableDescriptorCommand command)
        {
            return new GetVariableDescriptorResult(
                VariableDescriptorTranslator.ConvertTo(_host.GetVariableDescriptor(command.VariableUniqueId)));
        }

        private CommandResult When(SelectVariableCommand command)
        {
            var currentVariable = _host.GetVariableDescriptor(command.CurrentVariableId);
            // Only the first requested type is used. With an empty list, the default value of the
            // translated type is passed instead.
            var variableInfo = _host.SelectVariable(
                command.VariableTypes.Select(VariableDescriptorTranslator.ConvertFrom).FirstOrDefault(),
                currentVariable as BaseVariableInfo);
            return new SelectVariableResult(VariableDescriptorTranslator.ConvertTo(variableInfo));
        }

        private CommandResult When(DisplayWarningCommand command)
        {
            _messenger.ShowMessage(command.Exception.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            return CommandResult.Successful;
        }
    }
}
