/*
 * Shows a popup that closes itself once messageTime elapses. Hovering stops the timer and leaving
 * restarts it. Whether closed by the command or by the timer, the view's Closed event stops and
 * disposes the timer.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class BasePopupMessagePresenter
    {
        #region Dependencies
        protected readonly IPopupMessageView View;
        private readonly ITimer _timer;
        private readonly TimeSpan _messageTime;
        #endregion

        internal BasePopupMessagePresenter(
            IPopupMessageView view, BasePopupMessageViewModel viewModel, ITimer timer, TimeSpan messageTime)
        {
            View = view ?? throw new ArgumentNullException("view");
            _timer = timer ?? throw new ArgumentNullException("timer");
            _messageTime = messageTime;

            viewModel.CloseWindowCommand = new RelayCommand(Close);

            View.MouseEnter += _timer.Stop;
            View.MouseLeave += _timer.Start;
            View.Closed += OnClosed;
        }

        internal void Show()
        {
            View.Show();
            // The countdown starts only after the view is shown, and its expiry closes the view
            // through the same path as the close command.
            _timer.StartNew(() => View.Close(), _messageTime);
        }

        private void OnClosed()
        {
            _timer.Stop();
            ((IDisposable)_timer).Dispose();
        }

        private void Close()
        {
            View.Close();
        }
    }
}
