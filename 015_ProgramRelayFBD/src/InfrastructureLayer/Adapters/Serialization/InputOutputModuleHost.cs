/*
 * Supplies host services to input/output module code: message boxes shown through MessageBoxEx and
 * titled with the brand's application title, the device description passed in at construction, and
 * JSON parsing of container parameter descriptions. Notifications and context commands are not
 * provided and throw when called.
 */
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public sealed class InputOutputModuleHost : IModuleHost
{
    private readonly DeviceDescription _deviceDescription;

    public InputOutputModuleHost(DeviceDescription deviceDescription)
    {
        _deviceDescription = deviceDescription;
    }

    public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
        IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
    {
        return Jalmenex.MessageBox.MessageBoxEx.Show(text,
            Brand.Current.AppTitle,
            buttons,
            image,
            null,
            hyperLinkProcessor,
            footer);
    }

    public void ShowNotification(string title, string message, Image image)
    {
        throw new NotSupportedException();
    }

    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    {
        Jalmenex.MessageBox.MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);
    }

    public DeviceDescription GetDeviceDescription()
    {
        return _deviceDescription;
    }

    public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// System.Text.Json throws JsonException on malformed text and returns null for a literal null;
    /// otherwise the result is the concrete description class behind the interface type.
    /// </summary>
    public IContainerInputOutputParameterDescription Deserialize(string data)
    {
        return JsonSerializer.Deserialize<ContainerInputOutputParameterDescription>(data);
    }
}
