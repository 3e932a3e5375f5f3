/*
 * Opens the array variable's extension panel as a non-modal window owned by the form, docked
 * against the form's right edge just below its title bar, and keeps it there while the form moves
 * or resizes. The table presenter gets a close command bound to the panel. When the panel is
 * disposed, the form's event subscriptions are removed and that command is reset to an empty one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;

/// <summary>
/// Открывает панель доп функциональности для массива переменных
/// </summary>
internal sealed class OpenArrayVariableExtensionPanelCommand :
    ICommand<ManagerVariablesPresenter, ArrayVariableExtensionPanelPresenter>
{
    private readonly Form _owner;

    public OpenArrayVariableExtensionPanelCommand(Form owner)
    {
        _owner = owner;
    }

    public void Execute(
        ManagerVariablesPresenter tablePresenter,
        ArrayVariableExtensionPanelPresenter panelPresenter)
    {
        var panel = new ExtensionPanelView(panelPresenter) { Location = GetCurrentPosition() };
        // Disposal undoes the setup below, so the form no longer holds the closed panel through
        // its events and a later close request from the table does nothing.
        panel.Disposed += (_, _) =>
        {
            _owner.Move -= OnOwnerMove;
            _owner.SizeChanged -= OnOwnerMove;
            tablePresenter.CloseArrayVariableExtensionPanelCommand = ActionCommand.Empty;
        };
        tablePresenter.CloseArrayVariableExtensionPanelCommand = new ActionCommand(panel.Close);
        panel.Show(_owner);
        // Moves and resizes of the form re-run the position calculation, so the panel follows the
        // form's right edge.
        _owner.Move += OnOwnerMove;
        _owner.SizeChanged += OnOwnerMove;
        return;

        void OnOwnerMove(object? sender, EventArgs e) => panel.Location = GetCurrentPosition();

        // For example, form bounds with Right 800 and Top 100, a caption height of 23 and a frame
        // border height of 4 put the panel at (800, 127).
        Point GetCurrentPosition() =>
            new(_owner.Bounds.Right,
                _owner.Bounds.Top + SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height);
    }
}
