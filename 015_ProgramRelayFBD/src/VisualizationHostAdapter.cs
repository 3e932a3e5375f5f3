/*
 * Connects the form presenter to the visualization host used by drawing screens. Selections go to
 * the main view's property grid. Screen containers are tracked as docked documents: adding docks
 * or activates one, deleting removes it, and renaming updates its title. The adapter also provides
 * project services such as data and variable sources, the modified flag, a program-update request,
 * and lookup of variable descriptors by document and id.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD
{
    internal sealed class VisualizationHostAdapter : BaseHostAdapter, IHostContract
    {
        public VisualizationHostAdapter(FormPresenter host) : base(host) { }

        #region IVisualizationHost Members

		public IVariableDescriptor EmptyVariableDescriptor { get { return EmptyVariableInfo.Instance; } }

		#endregion

        #region IStandHost members

        public CommandManager GetCommandManager()
        {
            return Program.CommandsManager;
        }

	    /// <summary>
	    /// A null property clears the selection; otherwise the title is formatted with the
	    /// property's title.
	    /// </summary>
	    public void OnItemSelected(IProperty property)
	    {
		    if (property != null)
		    {
			    _host.View.SelectProperty(string.Format(Properties.Resources.String520, property.Title), property.Property);
		    }
		    else
		    {
			    _host.View.SelectProperty(string.Empty, null);
		    }
	    }
        
	    /// <summary>
	    /// The property grid shows the given name, but the docked document's title is taken from
	    /// the container's main drawing document, not from the name argument.
	    /// </summary>
	    public void OnNameScreenChanged(string name, Control container)
        {
            var propGrid = Program.MainForm.propertyGrid;
            propGrid.Text = string.Format(Properties.Resources.String520, name);
            propGrid.Refresh();

            if (container == null) return;

            // Documents are matched by equality between their client and the container.
            var document = Array.Find(_host.View.DockManager.DocumentManager.Documents, item => Equals(item.Client, container));

            if (document == null) return;

            var view = document.Client as IViewPanel;

            if (view != null)
            {
                var drawingView = view.GetMainView();

                if (drawingView != null)
                {
                    document.Text = drawingView.Document.Name;
                }
            }
        }

        public void OnDeletingContainer(Control container)
        {
            var document = Array.Find(_host.View.DockManager.DocumentManager.Documents, item => Equals(item.Client, container));

            if (document != null)
            {
                _host.View.DockManager.DocumentManager.RemoveDocument(document);
            }
        }

	    /// <summary>
	    /// If the container is already docked, its document is activated and nothing new is
	    /// created, so a container is never docked twice. Painting is suspended while the new
	    /// document is built and resumed after it is added.
	    /// </summary>
	    public void OnAddingContainer(Control container, string title)
	    {
		    var dockManager = _host.View.DockManager;

		    var document = Array.Find(dockManager.DocumentManager.Documents, item => Equals(item.Client, container));
		    if (document != null)
		    {
			    dockManager.DocumentManager.ActiveDocument = document;
			    return;
		    }

		    dockManager.SuspendPainting();
		    document = new NUIDocument(title);

			var collection = new CommandCollection(false);
			Program.CommandsManager.AddCollection(collection);

			//when the container is disposed, also remove the corresponding command collection
			DisposedComponent.Register(container, () =>
			{
				Program.CommandsManager.RemoveCollection(collection);
			});

            document.Client = container;
            dockManager.DocumentManager.AddDocument(document);
            dockManager.ResumePainting(true);
        }

        public void OnChangeScaleValue(NComboBoxCommand command)
        {
            DrawingView.ChangeScaleValue(command);
        }

		public void OnGridEnabled(object drawingView)
		{
			var view = drawingView as NDrawingView;
			
			if (view != null)
			{
				// Toggles the grid by passing the opposite of its current visibility.
				DrawingView.ChangeGridView(!view.Grid.Visible, (NDrawingView)view);
			}
		}

		public void SelectPropertyElement(object property, string title)
		{
			_host.View.SelectProperty(title, property);
		}

		public void SetTooltipElement(NDrawingView view, string title = null, string content = null)
		{
            _host.View.SetControlTooltip(view, title, content);
		}

		public void ReinitializeLibrary(IViewPanel panel)
		{
			_host.View.LibraryPresenter.ReinitializeLibrary(panel);
		}

		public void SetModifiedProject()
		{
		    var document = _host.View.GetProjectDocument();
            // The flag is only set, never cleared, and is written only when it is not already set.
            if (!document.IsModified)
            {
                document.IsModified = true;
            }
		}

        public ISourceData GetSourceData()
        {
            return Brand.Current.GetTargetsSource();
        }

        public ISourceVariables GetSourceVariables()
        {
            var document = _host.View.GetProjectDocument();
            // With no project document open, InvalidOperationException is thrown instead of
            // returning a source.
            if (document == null)
            {
                throw new InvalidOperationException();
            }

            return document.GetVariablesSource();
        }

        public IModifiedEventHandler GetModifiedEventHandler()
        {
            return _host.View;
        }

        public void UpdateTitleDocument(NDrawingDocument doc)
        {
            _host.UpdateTitleDocument(doc);
        }

        public IVariableDescriptor GetVariableDescriptor(Guid idDocument, Guid idVariableDescriptor)
        {
            // The document must have the given id and be a DrawingDocument; otherwise a String561
            // error is thrown. A missing descriptor gives a String562 error.
            var document = _host.GetShemeDocuments().FirstOrDefault(item=>item.UniqueId == idDocument) as DrawingDocument;
            if (document == null)
            {
                throw new InvalidOperationException(Properties.Resources.String561);
            }

            var variableDescriptor = document.GetVariableDescriptor(idVariableDescriptor);
            if (variableDescriptor == null)
            {
                throw new InvalidOperationException(Properties.Resources.String562);
            }

            return variableDescriptor;
        }
        #endregion

        public void UpdateUserProgram()
        {
            _host.View.SetNeedUpdateProgram();
        }
    }
}
