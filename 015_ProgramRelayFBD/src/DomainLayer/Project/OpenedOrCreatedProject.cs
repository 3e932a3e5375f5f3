/*
 * Project state for an open document, either loaded from a file or newly created. It builds the
 * window title from the file name. On close, it disposes the project-modified event registration
 * and returns the shared closed state.
 */
#nullable enable
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class OpenedOrCreatedProject : IProjectState
{
    private IDisposable? _projectModifiedEventRegistered;

    public IDisposable ProjectModifiedEventRegistered
    {
        get => _projectModifiedEventRegistered!;
        // The registration can be assigned only once and never null, and a second assignment
        // throws. Its single release point is CloseProject.
        set
        {
            if (_projectModifiedEventRegistered != null)
            {
                throw new InvalidOperationException();
            }

            _projectModifiedEventRegistered = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    public string? FileName { get; set; }

    private OpenedOrCreatedProject(DrawingDocument document)
    {
        Document = document ?? throw new ArgumentNullException(nameof(document));
    }

    public DrawingDocument Document { get; set; }

    public string GetTitle() =>
        (Application.ProductName + (string.IsNullOrEmpty(FileName) ? string.Empty: " - " + FileName))!;

    public ClosedProject CloseProject()
    {
        _projectModifiedEventRegistered?.Dispose();
        return ClosedProject.Instance;
    }


    public static OpenedOrCreatedProject FromFileName(string fileName, DrawingDocument drawing)
    {
        return new(drawing)
        {
            FileName = fileName
        };
    }

    public static OpenedOrCreatedProject CreateNewProject(DrawingDocument drawing)
    {
        return new(drawing);
    }
}
