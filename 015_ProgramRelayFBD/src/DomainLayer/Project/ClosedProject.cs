/*
 * Singleton state used when no project is open. Its title is the product name alone, and reading
 * its document throws.
 */
#nullable enable
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class ClosedProject : IProjectState
{
    private ClosedProject()
    {
    }

    public static ClosedProject Instance { get; } = new ClosedProject();

    public DrawingDocument Document => throw new NotSupportedException();
    public string GetTitle() => Application.ProductName;
}
