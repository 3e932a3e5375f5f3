using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    /// <summary>
    /// Client of the tab of an ST editor: hosts the editor's WPF control among the document tabs
    /// and holds the document of the function or function block that it edits.
    /// </summary>
    public class EditorAdapter : ElementHost, IDocumentContainer, IViewPanel
    {
        public EditorAdapter(System.Windows.UIElement editor, Document document)
        {
            Child = editor ?? throw new ArgumentNullException(nameof(editor));
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Dock = DockStyle.Fill;
        }

        public IDocument Document { get; }

        public IDocumentContainer GetMainView() => this;

        public IEnumerable<IDocumentContainer> GetAllViews() => new[] { this };
    }
}
