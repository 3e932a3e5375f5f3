/*
 * Opens the network variable's extension panel with the same docking and close-command handling as
 * the array panel. While the panel is open, it also registers a handler for network-variable
 * selection domain events. Each selected variable's UId is passed to the mapping component, which
 * shows that variable's properties. Disposing the panel removes the form's move and resize
 * handlers, resets the table presenter's close command and unregisters the domain event handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;

/// <summary>
/// Открывает панель доп функциональности для сетевой переменной
/// </summary>
internal sealed class OpenNetworkVariableExtensionPanelCommand :
    ICommand<
        (ManagerVariablesPresenter
        , NetworkVariableExtensionPanelPresenter
        , IMappingParameterComponent)>
{
    private readonly Form _owner;

    public OpenNetworkVariableExtensionPanelCommand(Form owner)
    {
        _owner = owner;
    }

    public void Execute(
        (ManagerVariablesPresenter, NetworkVariableExtensionPanelPresenter, IMappingParameterComponent) arg)
    {
        // The tuple is unpacked into the table presenter, the panel presenter and the mapping
        // component used by the selection handler.
        ManagerVariablesPresenter tablePresenter;
        (tablePresenter,
            NetworkVariableExtensionPanelPresenter? extensionPanelPresenter,
        IMappingParameterComponent? component) = arg;
        var dlg = new ExtensionPanelView(extensionPanelPresenter) { Location = GetCurrentPosition() };
        // The registration returns a disposable that is kept until the panel is disposed, so
        // selections are handled only while the panel exists.
        var unsubscriber = DomainTemplates.DomainEvents.RegisterHandler<NetworkVariableSelectedEvent>(ev =>
        {
            component!.ShowPropertiesByVariableUId(ev.VariableInfoUId);
        });
        // All three subscriptions made in this method are released here, including the domain
        // event handler, so no handler outlives the panel.
        dlg.Disposed += (_, _) =>
        {
            _owner.Move -= OnOwnerMove;
            _owner.SizeChanged -= OnOwnerMove;
            tablePresenter.CloseNetworkVariableExtensionPanelCommand = ActionCommand.Empty;
            unsubscriber.Dispose();
        };
        // The table closes the panel through this command, and closing it leads to the disposal
        // cleanup above.
        tablePresenter.CloseNetworkVariableExtensionPanelCommand = new ActionCommand(dlg.Close);
        dlg.Show(_owner);
        _owner.Move += OnOwnerMove;
        _owner.SizeChanged += OnOwnerMove;
        return;

        void OnOwnerMove(object? sender, EventArgs e) => dlg.Location = GetCurrentPosition();

        // The panel's left edge sits on the form's right edge, and its top is moved down by the
        // caption height and the frame border height so it lines up below the title bar.
        Point GetCurrentPosition() =>
            new(_owner.Bounds.Right,
                _owner.Bounds.Top + SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height);
    }
}
