/*
 * Builds the two tabs of the component manager, one for online components and one for the local
 * library, and passes each tab's selection to the metadata pane. Both page presenters share one
 * project status synchronizer and report selected metadata to the same handler. The library loads
 * in the constructor, and its first Loaded event starts the online load once. Later library
 * reloads, such as after online components are added to it, do not repeat the online load.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Views;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
	public class ComponentManagerPresenter : MVP.BaseViewModel
	{
		private readonly Control _emptyLabel;
		private readonly ComponentManagerLibraryPresenter _libraryPresenter;
		private readonly ComponentManagerLibraryPage _libraryPage;
		private readonly ComponentManagerOnlinePresenter _onlinePresenter;
		private readonly ComponentManagerOnlinePage _onlinePage;
		private Control _metaDataControl;
		private NTabPage _selectedPage;
		private string _descriptionFileName;

		public NTabPage SelectedPage
		{
			get => _selectedPage;
			set
			{
				// Null or the already selected page is ignored; otherwise the old page's first
				// control is deactivated before the new one is activated.
				if (value == null || _selectedPage == value)
					return;
				(_selectedPage?.Controls[0] as IActivatedView)?.OnDeactivatedView();
				_selectedPage = value;
				(value.Controls[0] as IActivatedView)?.OnActivatedView();
			}
		}

		public Control MetaDataControl
		{
			// With no metadata control set, the placeholder label is shown instead.
			get => _metaDataControl ?? _emptyLabel;
			set
			{
				// The replaced control is disposed here, so a control given to this property must
				// not be used elsewhere afterwards.
				_metaDataControl?.Dispose();
				_metaDataControl = value;
				OnPropertyChanged(nameof (MetaDataControl));
			}
		}

		public string DescriptionFileName
		{
			get => _descriptionFileName;
			private set
			{
				// A change only in letter case raises no notification.
				if (string.Equals(_descriptionFileName, value, StringComparison.CurrentCultureIgnoreCase))
					return;
				_descriptionFileName = value;
				OnPropertyChanged(nameof (DescriptionFileName));
			}
		}

		public ComponentManagerPresenter(
			ImportComponentToProjectService importComponentToProject,
			IMessageLog logger)
		{
			_emptyLabel = new Label()
      {
        Dock = DockStyle.Fill, 
        Text = Resources.EmptyMetaDataInfo, 
        ForeColor = System.Drawing.Color.DarkGray,
        TextAlign = System.Drawing.ContentAlignment.MiddleCenter
      };
      ComponentDataGridBehaviour gridBehavior1 = new ComponentDataGridBehaviour();
      // The same synchronizer instance goes to both page presenters.
      ComponentManagerProjectStatusSynchronizer statusSynchronizer = new ComponentManagerProjectStatusSynchronizer();
      ComponentManagerOnlineProxy onlineProxy = new ComponentManagerOnlineProxy();
      CustomDataGridViewCheckBoxColumnHeaderCell headerCell1 = new CustomDataGridViewCheckBoxColumnHeaderCell();
      _onlinePresenter = new ComponentManagerOnlinePresenter(importComponentToProject, headerCell1, logger, onlineProxy, statusSynchronizer);

      _onlinePage = new ComponentManagerOnlinePage(_onlinePresenter, (DataGridViewColumnHeaderCell) headerCell1, (IDataGridViewCellHighlightBehaviour) gridBehavior1);
      // Components added to the library from the online page make the library reload.
      _onlinePresenter.ComponentsAddedToLibraryEvent += (EventHandler) ((obj, args) => LoadLibrary());
			_onlinePresenter.MetaDataSelectedEvent +=
				OnMetaDataSelectedEvent;
			ComponentDataGridBehaviour gridBehavior2 = new ComponentDataGridBehaviour();
			CustomDataGridViewCheckBoxColumnHeaderCell headerCell2 = new CustomDataGridViewCheckBoxColumnHeaderCell();
			_libraryPresenter = new ComponentManagerLibraryPresenter(importComponentToProject, headerCell2, logger, statusSynchronizer);
			_libraryPage = new ComponentManagerLibraryPage(_libraryPresenter, headerCell2, gridBehavior2);
			_libraryPresenter.Loaded += LoadOnlineBase;
			_libraryPresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;
			// Device templates are initialized before the first library load below.
			importComponentToProject.InitializeDeviceTemplates(logger);
			LoadLibrary();
		}

		private void OnMetaDataSelectedEvent(
			object sender,
			IViewableMetaData selectedComponentMetaData,
			string descriptionFileName)
		{
			DescriptionFileName = descriptionFileName;
			// A null selection sets the control to null, which disposes the previous view and
			// brings back the placeholder label.
			MetaDataControl = selectedComponentMetaData?.CreateMetaDataView();
		}

		private void LoadLibrary()
		{
			_libraryPresenter.LoadLibraryComponentsInfo();
		}

		private void LoadOnlineBase(object sender, EventArgs e)
		{
			// Unsubscribing first means the online load happens only after the first library load.
			_libraryPresenter.Loaded -= LoadOnlineBase;
			_onlinePresenter.LoadOnlineComponentsInfo();
		}

		public Control[] GetLibraryTabs()
		{
			// The online page comes first, then the library page.
			return new Control[2] {_onlinePage, _libraryPage};
		}
	}
}
