/*
 * Answers cloud-side command requests. HandleCommand dispatches each command by type and serves
 * only GetNetworkVariablesCommand, which it answers by finding the RS-485 device in Master mode
 * through the shared form presenter and returning that device's variables in cloud format; any
 * other command throws UnhandledCommandException.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults.Cloud;
using ProgramRelayFbd.Messages.Cloud;
using ProgramRelayFbd.Messages.Commands.Cloud;
using InvalidOperationException = System.InvalidOperationException;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// MEF exports this as an ICommandProcessor under the contract name CloudExport, so importers
    /// must ask for that name.
    /// </summary>
    [Export("CloudExport", typeof(ICommandProcessor))]
    public class CloudExportProcessor : BaseCommandProcessor
    {
        private readonly FormPresenter _mainPresenter;

        public CloudExportProcessor(FormPresenter mainPresenter)
            : base(null)
        {
            _mainPresenter = mainPresenter;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            switch (command)
            {
                case GetNetworkVariablesCommand casted:
                    return HandleGetNetworkVariablesCommand();
                default: throw new UnhandledCommandException(command);
            }
        }

        private CommandResult HandleGetNetworkVariablesCommand()
        {
            // Only the first Master-mode device is used; any others are ignored.
            var relayInfo = _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Rs485Mode.Master);
            // With no Master device yet, the failure comes back as an ErrorResult rather than a
            // thrown exception.
            if (relayInfo == null)
                return new ErrorResult(new InvalidOperationException(Properties.Resources.SelfDeviceHasNotBeenCreatedYet));
            return new GetNetworkVariablesResult(relayInfo.GetDeviceVariables().Select(VariableTranslator.ToCloudFormat));
        }
    }
}
