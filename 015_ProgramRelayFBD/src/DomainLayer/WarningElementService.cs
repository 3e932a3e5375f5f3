/*
 * Diagram service that gives a set of elements a warning style. Callers stage elements with
 * AddElement and then call CommitElements. That call resets elements that are no longer staged,
 * makes the staged list the current set and highlights the set while the service is running. Start
 * and Resume highlight the current set. Pause and Stop reset it, and Stop does so through the
 * document's modified service, when that service exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
	internal sealed class WarningElementService : INService, INReferenceProvider
	{
		private readonly NDrawingDocument _drawingDocument;

		private readonly List<NStyleableElement> _elements;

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
			// When the document has no modified service the action runs directly; otherwise it is
			// passed to that service's Pause.
			ModifiedService modifiedService = (ModifiedService)_drawingDocument.GetServiceOfType(typeof(ModifiedService));
			if (modifiedService == null)
			{
				action.Invoke();
				return;
			}

			modifiedService.Pause(action);
		}

		internal void AddElement(NStyleableElement element)
		{
			// Duplicates are skipped. Staging the first element while the service is paused
			// resumes it, which re-highlights the committed set, not the staged one.
			if (_temporaryCollection.IndexOf(element) >= 0)
				return;

			_temporaryCollection.Add(element);
			if (_serviceStatus == ServiceStatus.Paused)
				Resume();
		}

		internal IEnumerable<INStyleable> CommitElements()
		{
			// Example: current {A,B}, staged {B,C}: A is reset and returned, the current set
			// becomes {B,C}, and that set is highlighted if the service is running.
			NStyleableElement[] elementsToReset = _elements.Except(_temporaryCollection).ToArray();

			Reset(elementsToReset);

			_elements.Clear();
			_elements.AddRange(_temporaryCollection);
			// Clearing the staging list makes the next round of AddElement calls start empty.
			_temporaryCollection.Clear();

			if (_serviceStatus == ServiceStatus.Running)
				Highlight(_elements);

			return elementsToReset;
		}

		private void Highlight(IEnumerable<NStyleableElement> connectors)
		{
			List<NStyleableElement> connectorsList = connectors.ToList();

			NBatchReorder batchReorder = new NBatchReorder(_drawingDocument, connectorsList.ToNNodeList());
			// Elements are brought to the front only if the batch reports they can move forward.
			if (batchReorder.CanBringForward(false))
				batchReorder.BringToFront(false);
			
			foreach (ISelectionStyleableElement styleable in connectorsList.OfType<ISelectionStyleableElement>())
			{
				styleable.SetWarningState();
			}

			// Views refresh only when there was something to restyle.
			if (connectorsList.Count > 0)
				_drawingDocument.SmartRefreshAllViews();
		}

		private void Reset(IEnumerable<INStyleable> connectors)
		{
			List<INStyleable> connectorsList = connectors.ToList();

			foreach (ISelectionStyleableElement styleable in connectorsList.OfType<ISelectionStyleableElement>())
			{
				styleable.SetDefaultState();
			}

			if (connectorsList.Count > 0)
				_drawingDocument.SmartRefreshAllViews();
		}

		public object ProvideReference(Type referenceType)
		{
			// This service offers no reference lookup; every call throws.
			throw new NotSupportedException();
		}

		public void Start()
		{
			if (_serviceStatus == ServiceStatus.Running)
				return;

			Highlight(_elements);
			_serviceStatus = ServiceStatus.Running;
		}

		public void Stop()
		{
			if (_serviceStatus == ServiceStatus.Stopped)
				return;
			_serviceStatus = ServiceStatus.Stopped;
			// The status changes before the reset. The reset also runs when stopping from Paused,
			// where the elements are already back in the default state.
			PauseModifiedService(() => Reset(_elements));
		}

		public void Pause()
		{
			if (_serviceStatus != ServiceStatus.Running)
				return;

			Reset(_elements);
			_serviceStatus = ServiceStatus.Paused;
		}

		public void Resume()
		{
			if (_serviceStatus != ServiceStatus.Paused)
				return;

			Highlight(_elements);
			_serviceStatus = ServiceStatus.Running;
		}

		public void Restart()
		{
			// Restart does the same as Start, so a running service is left as it is.
			Start();
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public ServiceStatus Status
		{
			get
			{
				return _serviceStatus;
			}
		}
	}
}
