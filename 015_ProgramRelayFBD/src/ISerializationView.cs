/*
 * Main window contract for project serialization: project state, presenters and a popup
 * notification service. It also gives access to the active, project and open documents, updates
 * the title, closes all documents asynchronously with a bool result, and attaches or detaches a
 * drawing document's modified event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Project;
using FormPresenter = ProgramRelayFBD.InfrastructureLayer.Adapters.FormPresenter;
using LibraryPresenter = ProgramRelayFBD.InfrastructureLayer.Adapters.LibraryPresenter;

namespace ProgramRelayFBD
{
    public interface ISerializationView : IWindow, IManagerHelloWindow
    {
        event EventHandler ClosedAllDocuments;
        ApplicationLayer.IPopupNotifyService PopupNotifyService { get; }
        IProjectState Project { get; set; }
        FormPresenter Presenter { get; }
        LibraryPresenter LibraryPresenter { get;  }
        T GetActiveDocument<T>() where T : class;
        DrawingDocument GetProjectDocument();
        IEnumerable<NUIDocument> GetAllOpenDocuments();
        void UpdateTitleForm();
        System.Threading.Tasks.Task<bool> CloseAllDocuments();
        /// <summary>
        /// Attach and Detach come as a pair, so a document detached here stops reporting changes to
        /// the view.
        /// </summary>
        void AttachToModifiedEvent(Nevron.Diagram.NDrawingDocument doc);
        void DetachFromModifiedEvent(Nevron.Diagram.NDrawingDocument doc);
    }
}
