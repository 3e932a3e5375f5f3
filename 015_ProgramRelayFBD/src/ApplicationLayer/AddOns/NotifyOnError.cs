/*
 * Routes messages into the event stream as build failures: each WriteMessage call publishes one
 * BuildProcessFailedEvent carrying the text.
 */
using System;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class NotifyOnError : IMessageAdapter, IMessageStreamOut
    {
        private readonly IEventAggregator _eventAggregator;

        public NotifyOnError(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void WriteMessage(string message)
        {
            _eventAggregator.Publish(new BuildProcessFailedEvent(message));
        }

        /// <summary>
        /// Only the innermost exception's message is sent; the message argument is ignored.
        /// </summary>
        public void WriteMessage(Exception exception, string message = null)
        {
            WriteMessage(exception.GetBaseException().Message);
        }

        /// <summary>
        /// Information messages are not supported and throw.
        /// </summary>
        public void WriteInformationMessage(string message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Never assigned, so it stays false.
        /// </summary>
        public bool IsPrompt { get; }
    }
}
