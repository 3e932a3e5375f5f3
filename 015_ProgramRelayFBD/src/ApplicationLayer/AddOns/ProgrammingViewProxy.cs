/*
 * Stands in for the programming window without showing one. ShowDialog runs the subscribed load
 * handler on the caller's thread and returns OK. The only progress call that does anything
 * publishes its message as a ProjectInBuildProcessEvent.
 */
using CommandProcessor;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class ProgrammingViewProxy : IProgrammingView
    {
        private readonly IEventAggregator _eventAggregator;
        private EventHandler _loadEventHandler;

        public ProgrammingViewProxy(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Dispose()
        {
        }

        public Form Window => null;

        /// <summary>
        /// Never assigned, so this is the default token, which cannot be cancelled.
        /// </summary>
        public CancellationToken CancellationToken { get; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // Without an earlier SubscribeToLoadEvent call nothing runs here, yet OK is still
            // returned.
            _loadEventHandler?.Invoke(this, EventArgs.Empty);

            return DialogResult.OK;
        }

        public void SetMaximumProgress(int value)
        {
        }

        public void SetProgressValue(int value, string message)
        {
            _eventAggregator.Publish(new ProjectInBuildProcessEvent(processDescription: message));
        }

        public void SetProgressValue(int value)
        {
        }

        public void StartMarqueeProgress()
        {
        }

        public void Close(DialogResult result = DialogResult.None)
        {
        }

        public void SubscribeToLoadEvent(EventHandler loadEventHandler)
        {
            // Replaces any earlier handler; only one is kept.
            _loadEventHandler = loadEventHandler;
        }
    }
}
