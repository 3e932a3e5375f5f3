/*
 * Finds diagram elements by id on the active layer, highlights them and scrolls the main view to
 * them. It runs as a Nevron service whose status controls whether highlighting happens. Found
 * elements build up in a list until ClearResults, Stop, Restart or Dispose empties it. Pause
 * removes the highlights but keeps the list, so Resume or Start can apply them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services;

public class SearchService : INService
{
    private readonly NDrawingDocument _drawingDocument;
    private ServiceStatus _serviceStatus;
    private bool _disposed;
    private string _name;
    /// <summary>
    /// Each successful FindElementById adds to this list, so earlier hits stay highlighted until
    /// cleared. Finding the same id twice adds it twice.
    /// </summary>
    private readonly List<ISearchableElement> _foundElements = new();

    public SearchService(NDrawingDocument document)
    {
        _drawingDocument = document;
    }

    /// <summary>
    /// An id that is not on the active layer does nothing. Other layers are not searched.
    /// </summary>
    public void FindElementById(Guid elementId)
    {
        var element = _drawingDocument.ActiveLayer.Nodes
            .OfType<ISearchableElement>()
            .FirstOrDefault(el => el.UniqueId.Equals(elementId));

        if (element == null)
            return;

        UpdateFoundCollection(element);
    }

    private void UpdateFoundCollection(ISearchableElement element)
    {
        _foundElements.Add(element);
        HiglightElements();
        ScrollToElement(element.UniqueId);
    }

    public void ClearResults()
    {
        ResetHigliht();
        _foundElements.Clear();
    }

    private void ScrollToElement(Guid elementId)
    {
        var view = _drawingDocument.GetMainView();
        view.ScrollClientRectangleToNode(elementId);
        view.SmartRefresh();
    }

    private void HiglightElements()
    {
        // Outside the Running state no highlight is applied, but the element is still stored and
        // scrolled to.
        if (_serviceStatus != ServiceStatus.Running)
            return;

        foreach (var element in _foundElements)
        {
            element.HandleFound();
        }
    }

    private void ResetHigliht()
    {
        foreach (var element in _foundElements)
        {
            element.HandleLost();
        }
    }

    #region Implementation of INService

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public ServiceStatus Status => _serviceStatus;

    public object ProvideReference(Type referenceType)
    {
        throw new NotSupportedException();
    }

    public void Start()
    {
        if (_serviceStatus == ServiceStatus.Running)
            return;

        // Highlights results collected while the service was not running, and scrolls to the first
        // of them.
        if (_foundElements.Any())
        {
            HiglightElements();
            ScrollToElement(_foundElements.First().UniqueId);
        }

        _serviceStatus = ServiceStatus.Running;
    }

    public void Stop()
    {
        if (_serviceStatus == ServiceStatus.Stopped)
            return;

        ClearResults();

        _serviceStatus = ServiceStatus.Stopped;
    }

    public void Pause()
    {
        if (_serviceStatus != ServiceStatus.Running)
            return;

        ResetHigliht();

        _serviceStatus = ServiceStatus.Paused;
    }

    public void Resume()
    {
        if (_serviceStatus != ServiceStatus.Paused)
            return;

        HiglightElements();

        _serviceStatus = ServiceStatus.Running;
    }

    /// <summary>
    /// Unlike Start, this does not check the current status, and it leaves nothing highlighted.
    /// </summary>
    public void Restart()
    {
        ClearResults();

        _serviceStatus = ServiceStatus.Running;
    }

    public void Dispose()
    {
        // The flag makes repeated Dispose calls do nothing. The status is not changed.
        if (_disposed)
            return;

        _disposed = true;

        ClearResults();
    }

    #endregion
}
