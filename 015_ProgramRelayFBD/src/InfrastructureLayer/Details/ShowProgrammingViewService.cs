/*
 * Shows a modal firmware form with the given caption and content and returns how it was closed.
 * The caller's action receives the form as its programming view.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    using System;
    using System.Windows.Forms;
    using Jalmenex.ExternalInterfaces.Interfaces;
    using ProgramRelayFBD.ApplicationLayer;

    /// <summary>
    /// Определяет <see cref="IShowProgrammingViewService"/>.
    /// </summary>
    public class ShowProgrammingViewService : IShowProgrammingViewService
    {
        /// <inheritdoc/>
        public DialogResult ShowDialog(string text, string content, Action<IProgrammingView> showAction, IWin32Window owner)
        {
            FirmwareForm firmwareForm = new()
            {
                Text = text,
                Content = content,
            };

            using (firmwareForm)
            {
                // The action runs from the form's Load event, so it runs inside the modal
                // ShowDialog call rather than before it. The using block disposes the form once
                // ShowDialog returns.
                firmwareForm.SubscribeToLoadEvent((_, _) =>
                {
                    showAction.Invoke(firmwareForm);
                });

                return firmwareForm.ShowDialog(owner);
            }
        }
    }
}
