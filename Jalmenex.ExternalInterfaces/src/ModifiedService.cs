using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Document service that tells when the document is changed: while it runs, a node inserted
    /// into or removed from the document marks the document modified and raises Modified. While
    /// paused, changes go untold and leave IsModified as it was marked by the document itself.
    /// The windows given with it are those that show the document's state.
    /// </summary>
    public class ModifiedService : NService
    {
        public ModifiedService(NDocument document, IEnumerable<IModifiedEventHandler> handlers)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Handlers = (handlers ?? throw new ArgumentNullException(nameof(handlers))).ToList().AsReadOnly();
            Name = nameof(ModifiedService);

            var eventSink = document.EventSinkService;
            eventSink.NodeInserted += OnNodeChanged;
            eventSink.NodeRemoved += OnNodeChanged;
        }

        public NDocument Document { get; }

        public IReadOnlyList<IModifiedEventHandler> Handlers { get; }

        /// <summary>
        /// Raised after a change of the document while the service runs.
        /// </summary>
        public event EventHandler Modified;

        /// <summary>
        /// Runs the action with the service paused, then gives it back the status it had, also
        /// when the action throws.
        /// </summary>
        public void Pause(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var status = PauseEx();
            try
            {
                action();
            }
            finally
            {
                ResumeEx(status);
            }
        }

        private void OnNodeChanged(NChildNodeEventArgs args)
        {
            if (Status != ServiceStatus.Running)
            {
                return;
            }

            Document.IsModified = true;
            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
}
