/*
 * Serves add-on requests for the self device, meaning the first RS-485 device in Modbus master
 * mode. It also forwards message boxes, notifications and error details to the main presenter. The
 * class is exported through MEF under the OpcExport contract, and the base processor passes
 * commands into HandleCommand, which dispatches by type.
 */
using System.ComponentModel.Composition;
using CommandProcessor;
using Jalmenex.MessageBox;
using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Commands.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

[Export("OpcExport", typeof(ICommandProcessor))]
public sealed class OpcExportProcessor : BaseCommandProcessor
{
    private readonly FormPresenter _mainPresenter;

    public OpcExportProcessor(FormPresenter mainPresenter) : base(null)
    {
        _mainPresenter = mainPresenter;
    }

    public DialogResult ShowMessage(string text,
        MessageBoxButtons buttons,
        Image image,
        IWin32Window? owner = null,
        IHyperLinkProcessor? hyperLinkProcessor = null)
    {
        // Forwards to the presenter with null as its final argument.
        return _mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, null);
    }

    public void ShowNotification(string title, string message, Image image)
    {
        _mainPresenter.ShowNotification(title, message, image);
    }

    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    {
        _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
    }

    protected override CommandResult HandleCommand(Command command)
    {
        CommandResult result;
        // Only GetSelfDeviceCommand is handled; any other command throws
        // UnhandledCommandException.
        switch (command)
        {
            case GetSelfDeviceCommand:
                result = HandleGetSelfDeviceCommand();
                break;
            default:
                throw new UnhandledCommandException(command);
        }

        return result;
    }

    private CommandResult HandleGetSelfDeviceCommand()
    {
        // If no device is in Modbus master mode, an ErrorResult is returned rather than an
        // exception. If several are, the first one wins.
        var rs485Device = _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>()
            .FirstOrDefault(item => item.Mode == Rs485Mode.ModbusMaster);
        if (rs485Device == null)
        {
            return new ErrorResult(new InvalidOperationException(Resources.SelfDeviceHasNotBeenCreatedYet));
        }

        // Convert.ToInt32 throws if the address cannot be represented as an Int32. Only variables
        // that are IRs485VariableInfo are translated, and the byte-order and register-order flags
        // are copied unchanged.
        return new GetSelfDeviceResult(rs485Device.Name, Convert.ToInt32(rs485Device.Address),
            rs485Device.GetDeviceVariables().OfType<IRs485VariableInfo>().Select(VariableTranslator.To),
            rs485Device.IsElderByteForward, rs485Device.IsElderRegForward);
    }
}
