/*
 * Exposes a module host for the date-time container through MEF, passing message and notification
 * calls straight to the injected messenger. Reading and writing the device clock go through the
 * injected device, using one time container that the factory builds on first use and that is kept
 * for all later calls. The device description is not supported and no context commands are
 * offered.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

[Export(typeof(IModuleHost))]
public class DateTimeContainerHost : IDateTimeContainerHost
{ 
    private readonly IShowingMessage _messenger;
    private readonly Device _device;
    private readonly TimeContainerFactory _factory;
    /// <summary>
    /// Null until the first read or write; whichever of the two runs first creates it.
    /// </summary>
    private TimeContainer _timeContainer;
    
    [ImportingConstructor]
    public DateTimeContainerHost(IShowingMessage messenger, 
        Device device,
        TimeContainerFactory factory)
    {
        _messenger = messenger;
        _device = device;
        _factory = factory;
    }
    
    public DialogResult ShowMessage(string text, 
        MessageBoxButtons buttons, 
        Image image, 
        IWin32Window owner = null,
        IHyperLinkProcessor hyperLinkProcessor = null,
        string footer = null)
    {
        return _messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);
    }

    public void ShowNotification(string title, string message, Image image)
    {
        _messenger.ShowNotification(title, message, image);
    }

    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    {
        _messenger.ShowErrorMessageWithDetails(exception, owner);
    }
    
    public DeviceDescription GetDeviceDescription()
    {
        // Always throws; callers must not ask this host for a device description.
        throw new NotSupportedException();
    }

    public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
    {
        return Array.Empty<NCommand>();
    }
    
    public Task<RealDateTime> ReadDateTimeAsync()
    {
        _timeContainer ??= _factory.CreateTimeContainer();
        // The returned task is the device's own; nothing here awaits it or catches its failures.
        return _device.ReadDateTimeAsync(_timeContainer);
    }

    public Task WriteDateTimeAsync(RealDateTime realDateTime)
    {
        _timeContainer ??= _factory.CreateTimeContainer();
        return _device.WriteDateTimeAsync(_timeContainer, realDateTime);
    }
}
