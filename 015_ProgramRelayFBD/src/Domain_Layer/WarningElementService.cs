/*
 * Tracks a set of diagram elements drawn in a warning state and switches that highlighting on and
 * off with the service status. Callers stage elements with AddElement and apply them with
 * CommitElements. Committing returns elements that dropped out of the set to their default look,
 * and it highlights the new set while the service is Active. Start and Resume highlight the
 * current set, while Pause and Stop reset it; Stop does so through the document's ModifiedService
 * when one is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Diagram.Batches;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Domain_Layer
{
    sealed class WarningElementService : INService
    {
        private readonly NDrawingDocument _drawingDocument;
        private readonly List<NStyleableElement> _elements;
        /// <summary>
        /// Staging list filled by AddElement; it becomes the highlighted set only on CommitElements
        /// and is then emptied.
        /// </summary>
        private readonly List<NStyleableElement> _temporaryCollection;
        private ServiceStatus _serviceStatus;
        private string _name;

        public WarningElementService(NDrawingDocument drawingDocument)
        {
            _drawingDocument = drawingDocument;
            _elements = new List<NStyleableElement>();
            _temporaryCollection = new List<NStyleableElement>();

            Pause();
        }

        internal IEnumerable<NStyleableElement> GetHighlightedElements()
        {
            return _elements;
        }

        private void PauseModifiedService(Action action)
        {
            var service = (ModifiedService)_drawingDocument.GetServiceOfType(typeof(ModifiedService));
            if (service == null)
            {
                action();
                return;
            }

            service.Pause(action);
        }

        internal void AddElement(NStyleableElement element)
        {
            // Elements already staged, as found by IndexOf, are not added twice.
            if (_temporaryCollection.IndexOf(element) >= 0)
                return;

            _temporaryCollection.Add(element);

            // Staging an element while paused resumes the service, which re-highlights the
            // committed set, not the staged one.
            if (_serviceStatus == ServiceStatus.Paused)
                Resume();
        }

        internal IEnumerable<INStyleable> CommitElements()
        {
            // Example: current {A, B} and staged {B, C}: A is reset and returned, and the set
            // becomes {B, C}, highlighted if Active.
            var elementsToReset = _elements.Except(_temporaryCollection).ToArray();
            Reset(elementsToReset);

            _elements.Clear();
            _elements.AddRange(_temporaryCollection);
            _temporaryCollection.Clear();

            if (_serviceStatus == ServiceStatus.Active)
                Highlight(_elements);

            return elementsToReset;
        }

        private void Highlight(IEnumerable<NStyleableElement> connectors)
        {
            var nodes = connectors.ToList();

            // Brings the elements to the front when the reorder batch allows it, then marks the
            // styleable ones; other elements are only reordered.
            var reordering = new NBatchReorder(_drawingDocument, nodes.ToNNodeList());
            if (reordering.CanBringForward(false))
                reordering.BringToFront(false);
            foreach (var connector in nodes.OfType<ISelectionStyleableElement>())
            {
                connector.SetWarningState();
            }

            // Views are refreshed only when there was something to change.
            if (nodes.Count > 0)
            {
                _drawingDocument.SmartRefreshAllViews();
            }
        }

        private void Reset(IEnumerable<INStyleable> connectors)
        {
            var nodes = connectors.ToList();
            foreach (var connector in nodes.OfType<ISelectionStyleableElement>())
            {
                connector.SetDefaultState();
            }

            if (nodes.Count > 0)
            {
                _drawingDocument.SmartRefreshAllViews();
            }
        }

        #region Implementation of INReferenceProvider

        public object ProvideReference(Type referenceType)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Implementation of INService

        public void Start()
        {
            if (_serviceStatus == ServiceStatus.Active)
                return;
            Highlight(_elements);
            _serviceStatus = ServiceStatus.Active;
        }

        public void Stop()
        {
            if (_serviceStatus == ServiceStatus.Stopped)
                return;
            _serviceStatus = ServiceStatus.Stopped;
            // The status is set before the reset; without a ModifiedService the reset runs
            // directly.
            PauseModifiedService(() =>
            {
                Reset(_elements);
            });
        }

        public void Pause()
        {
            // Only an Active service pauses; any other status is left as it is.
            if (_serviceStatus != ServiceStatus.Active)
                return;

            Reset(_elements);
            _serviceStatus = ServiceStatus.Paused;
        }

        public void Resume()
        {
            if (_serviceStatus != ServiceStatus.Paused)
                return;

            Highlight(_elements);
            _serviceStatus = ServiceStatus.Active;
        }

        public void Restart()
        {
            // Start returns early when already Active, so restarting an active service does
            // nothing.
            Start();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ServiceStatus Status
        {
            get { return _serviceStatus; }
        }

        #endregion
    }
}
