/*
 * Bridges screen editors to the main application window. HostAdapter implements the host contract
 * by forwarding property selection, messages, zoom and grid toggles to the main form's property
 * grid, helper classes and dock manager, and by keeping one docked document per screen container.
 * Documents are matched to containers by comparing each document's Client with the control, so
 * adding a container twice activates the existing tab instead of opening another. EnumHelper
 * separately turns an enum type's described fields into name/value pairs for a parameter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling.Export;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.Drawing;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    internal sealed class HostAdapter : IHostContract
    {
        #region Члены IHostContract

        /// <summary>
        /// Presenter of the main window; every use of it in this class goes through its View.
        /// </summary>
        private FormPresenter host;

        public HostAdapter(FormPresenter host)
        {
            this.host = host;
        }

        public ProgramRelayFBD.Managers.CommandManager GetCommandManager()
        {
            return Program.CommandsManager;
        }

        public object GetVisualizationParameters()
        {
            return host.View.DeviceDescription.Visualization;
        }

        /// <summary>
        /// A null property clears the property grid with an empty title. Otherwise the grid shows
        /// the property object under a title built from its Title.
        /// </summary>
        public void OnItemSelected(IProperty property)
        {
            if (property != null)
                Form1.SelectProperty(Program.MainForm.propertyGrid, string.Format(ProgramRelayFBD.Properties.Resources.String520, property.Title), property.Property);
            else
                Form1.SelectProperty(Program.MainForm.propertyGrid, string.Empty, null);
        }

        public void OnNameScreenChanged(string name, Control control)
        {
            Program.MainForm.propertyGrid.Refresh();
            Program.MainForm.propertyGrid.Text = string.Format(ProgramRelayFBD.Properties.Resources.String520, name);
            if (control != null)
            {
                // The tab is renamed only when a docked document holds this control as its client.
                // For any other control, only the grid is refreshed and retitled.
                NUIDocument doc = Array.Find(host.View.DockManager.DocumentManager.Documents, item => Equals(item.Client, control));
                if (doc != null)
                    doc.Text = String.Format("Редактор экрана \"{0}\"", control.Name);
            }
        }

        public void OnDeletingContainer(Control container)
        {
            // Only the matching tab is removed; a container without a document is ignored.
            NUIDocument doc = Array.Find(host.View.DockManager.DocumentManager.Documents, item => Equals(item.Client, container));
            if(doc != null)
                host.View.DockManager.DocumentManager.RemoveDocument(doc);
        }

        public void OnAddingContainer(Control container, IManagerScreensPresenter screenPresenter)
        {
            NUIDocument doc = Array.Find(host.View.DockManager.DocumentManager.Documents, item => Equals(item.Client, container));
            if (doc != null)
                host.View.DockManager.DocumentManager.ActiveDocument = doc;
            else
            {
                // Painting stays suspended while the new document is built and docked, and resumes
                // once it has been added.
                host.View.DockManager.SuspendPainting();
                doc = new NUIDocument(String.Format("Редактор экрана \"{0}\"", container.Name));
                screenPresenter.InitializeScreen(container);
                // Each new screen gets its own command collection. The manager calls back into the
                // presenter to refresh that screen's commands, and removal of the collection is
                // registered against the container's disposal.
                ProgramRelayFBD.Managers.CommandCollection commands = new ProgramRelayFBD.Managers.CommandCollection(false);
                Program.CommandsManager.AddCollection(commands, (_com) => screenPresenter.UpdateCommands(container));
                Managers.DisposedComponent.Register(container, () => Program.CommandsManager.RemoveCollection(commands));
                doc.Client = container;
                host.View.DockManager.DocumentManager.AddDocument(doc);
                host.View.DockManager.ResumePainting(true);
            }
        }

        public void OnChangeScaleValue(Nevron.UI.WinForm.Controls.NComboBoxCommand command)
        {
            DrawingView.ChangeScaleValue(command);
        }

        public void OnGridEnabled(object drawingView)
        {
            // Anything other than an NDrawingView is ignored. Otherwise the grid's visibility is
            // flipped from its current state.
            NDrawingView viewItem = drawingView as NDrawingView;
            if (viewItem != null)
                DrawingView.ChangeGridView(!viewItem.Grid.Visible, viewItem);
        }

        public void SelectPropertyElement(object property, string title)
        {
            Form1.SelectProperty(ProgramRelayFBD.Program.MainForm.propertyGrid, title, property);
        }

        public T GetActiveView<T>() where T : class
        {
            return ProgramRelayFBD.Program.MainForm.GetActiveView<T>();
        }

        public void ShowMessage(string content, MessageBoxButtons buttons, Image image)
        {
            MessageBoxEx.Show(host.View.Window, content, Brand.Current.AppTitle, buttons, image);
        }

        public void AttachToModifiedEvent(NDrawingDocument doc)
        {
            host.View.AttachToModifiedEvent(doc);
        }

        public void DetachFromModifiedEvent(NDrawingDocument doc)
        {
            host.View.DetachFromModifiedEvent(doc);
        }
        #endregion
    }

    internal sealed class EnumHelper
    {
        #region Enum
        /// <summary>
        /// Only fields carrying a non-empty MyDescriptionAttribute or DescriptionAttribute become
        /// entries, and MyDescriptionAttribute takes precedence. For example, a field Low = 0 with
        /// Description "Slow" and a field High = 1 with neither attribute yield the single pair
        /// ("Slow", 0).
        /// </summary>
        internal static void ConvertFromEnum(Type typeEnum, Parameter p)
        {
            List<KeyValuePair<String, Int32>> kvs = new List<KeyValuePair<String, Int32>>();
            foreach (String s in Enum.GetNames(typeEnum))
            {
                var field = typeEnum.GetField(s);
                MyDescriptionAttribute myDescription =
                    System.Attribute.GetCustomAttribute(field, typeof(MyDescriptionAttribute)) as MyDescriptionAttribute;
                System.ComponentModel.DescriptionAttribute description = 
                    System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;
                String name = myDescription != null ? myDescription.Description : description != null ? description.Description : null;
                if (!String.IsNullOrEmpty(name))
                    kvs.Add(new KeyValuePair<String, Int32>(name, (Int32)Enum.Parse(typeEnum, s)));
            }
            p.SetValues(kvs.ToArray());
            p.Type = null;
        }
        #endregion

        /// <summary>
        /// The private constructor stops instances; the class only offers static members.
        /// </summary>
        private EnumHelper()
        { }
    }
}
