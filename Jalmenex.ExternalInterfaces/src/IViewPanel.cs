using System.Collections.Generic;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Panel of the main window that holds the views of one document.
    /// </summary>
    public interface IViewPanel
    {
        IDocumentContainer GetMainView();

        IEnumerable<IDocumentContainer> GetAllViews();
    }
}
