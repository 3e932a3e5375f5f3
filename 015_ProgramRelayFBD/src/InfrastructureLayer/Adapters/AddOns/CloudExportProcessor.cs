/*
 * Answers add-on requests for the network variables of the RS-485 device running in Modbus master
 * mode. It is exported through MEF under the CloudExport contract, and the base processor passes
 * each command into HandleCommand, which dispatches by command type.
 */
using System.ComponentModel.Composition;
using CommandProcessor;
using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

[Export("CloudExport", typeof(ICommandProcessor))]
public class CloudExportProcessor : BaseCommandProcessor
{
    private readonly FormPresenter _mainPresenter;

    public CloudExportProcessor(FormPresenter mainPresenter) : base(null)
    {
        _mainPresenter = mainPresenter;
    }

    protected override CommandResult HandleCommand(Command command)
    {
        CommandResult result;
        // Only GetNetworkVariablesCommand is handled; any other command throws
        // UnhandledCommandException.
        switch (command)
        {
            case GetNetworkVariablesCommand:
                result = HandleGetNetworkVariablesCommand();
                break;
            default:
                throw new UnhandledCommandException(command);
        }

        return result;
    }

    private CommandResult HandleGetNetworkVariablesCommand()
    {
        // The first Modbus master device is used. With none, an ErrorResult carrying the resource
        // message is returned instead of an exception.
        var rs485Device = _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>()
            .FirstOrDefault(item => item.Mode == Rs485Mode.ModbusMaster);
        if (rs485Device == null)
        {
            return new ErrorResult(new InvalidOperationException(Resources.SelfDeviceHasNotBeenCreatedYet));
        }

        return new GetNetworkVariablesResult(rs485Device.GetDeviceVariables().OfType<IRs485VariableInfo>()
            .Select(VariableTranslator.To));
    }
}
