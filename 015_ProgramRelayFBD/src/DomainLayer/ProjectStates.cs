/*
 * Provides the main window title for the two project states. A closed project shows only the
 * product name. An opened or created project adds " - " and its file name when one is set.
 * ClosedProject is one shared instance, and OpenedOrCreatedProject is built through its two
 * factory methods.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using static ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class ClosedProject: IProjectState
    {
        private ClosedProject() { }

        public string GetTitle() => Application.ProductName;

        public static ClosedProject Instance { get; } = new ClosedProject();
    }


    public sealed class OpenedOrCreatedProject: IProjectState
    {
        public string FileName { get; private set; }
        public DrawingDocument Document { get; }

        private OpenedOrCreatedProject(DrawingDocument document)
        {
            Document = document ?? throw new System.ArgumentNullException(nameof(document));
        }

        public string GetTitle()
        {
            // CreateNewProject leaves FileName null, so the title is just the product name;
            // FileName "a.fbd" gives "Product - a.fbd".
            var postfix = string.IsNullOrEmpty(FileName) ? string.Empty : " - " + FileName;
            return Application.ProductName + postfix;
        }

        public static OpenedOrCreatedProject FromFileName(string fileName, DrawingDocument drawing)
        {
            return new OpenedOrCreatedProject(drawing){ FileName = fileName };
        }

        public static OpenedOrCreatedProject CreateNewProject(DrawingDocument drawing)
        {
            return new OpenedOrCreatedProject(drawing);
        }

    }
}
