/*
 * Builds the two component tabs, online and library, and coordinates them. Each tab gets its own
 * presenter, checkbox header cell and grid behaviour, and both presenters share one project status
 * synchronizer. Construction first indexes the zipped device type packs in the local net-devices
 * folder, then starts a library load. The library presenter's first Loaded event triggers the one
 * online load. Both presenters report metadata selections back here, which swap the shown metadata
 * control and description file name and raise change notifications for binding.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public class ComponentManagerPresenter : MVP.BaseViewModel
    {
        private readonly ComponentManagerOnlinePresenter _onlinePresenter;
        private readonly ComponentManagerOnlinePage _onlinePage;

        private readonly ComponentManagerLibraryPresenter _libraryPresenter;
        private readonly ComponentManagerLibraryPage _libraryPage;

        private System.Windows.Forms.Control _emptyLabel;
        private System.Windows.Forms.Control _metaDataControl;

        private NTabPage _selectedPage;

        /// <summary>
        /// Null or the already selected page is ignored. Otherwise the old page's first control is
        /// deactivated and the new page's first control is activated, but only when it implements
        /// IActivatedView. A new page with no child controls makes the Controls[0] indexer throw.
        /// </summary>
        public NTabPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (value == null || (_selectedPage == value))
                    return;
                ((_selectedPage?.Controls[0] as IActivatedView))?.OnDeactivatedView();
                _selectedPage = value;
                (value.Controls[0] as IActivatedView)?.OnActivatedView();
            }
        }

        private string _descriptionFileName;

        public System.Windows.Forms.Control MetaDataControl
        {
            // While no metadata control is set, the grey placeholder label is returned, so a
            // selection that yields null shows the empty-state text.
            get { return _metaDataControl ?? _emptyLabel; }
            set
            {
                // The previous control is disposed before the new one is stored, so a control
                // returned earlier by the getter must not be reused after a change.
                _metaDataControl?.Dispose();

                _metaDataControl = value;
                OnPropertyChanged(nameof(MetaDataControl));
            }
        }

        public string DescriptionFileName
        {
            get { return _descriptionFileName; }

            private set
            {
                // Names that differ only in letter case count as equal and raise no notification.
                if (string.Equals(_descriptionFileName, value,
                    StringComparison.CurrentCultureIgnoreCase))
                    return;

                _descriptionFileName = value;
                OnPropertyChanged(nameof(DescriptionFileName));
            }
        }

        public ComponentManagerPresenter(IMacroContainer view, IMessageLog logger)
        {
            #region USUAL

            _emptyLabel = new Label
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                Text = Properties.Resources.EmptyMetaDataInfo,
                ForeColor = System.Drawing.Color.DarkGray,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
            };

            #endregion

            #region ONLINE TAB

            var onlineComponentDataGridBehaviour = new ComponentDataGridBehaviour();

            var sync = new ComponentManagerProjectStatusSynchronizer();
            var onlineProxy = new ComponentManagerOnlineProxy();
            var onlineHeaderCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
            _onlinePresenter = new ComponentManagerOnlinePresenter(view, onlineHeaderCell, logger, onlineProxy, sync);
            _onlinePage = new ComponentManagerOnlinePage(_onlinePresenter, onlineHeaderCell, onlineComponentDataGridBehaviour);

            // When the online presenter adds components to the library, the library list is
            // reloaded.
            _onlinePresenter.ComponentsAddedToLibraryEvent += (obj, args) => LoadLibrary();
            _onlinePresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

            #endregion

            #region LIBRARY TAB

            var libraryComponentDataGridBehaviour = new ComponentDataGridBehaviour();

            var libraryHeaderCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
            // The library presenter receives the same synchronizer instance as the online
            // presenter.
            _libraryPresenter = new ComponentManagerLibraryPresenter(view, libraryHeaderCell, logger, sync);
            _libraryPage = new ComponentManagerLibraryPage(_libraryPresenter, libraryHeaderCell, libraryComponentDataGridBehaviour);

            // Online loading waits for the library load to finish.
            _libraryPresenter.Loaded += LoadOnlineBase;
            _libraryPresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

            #endregion


            // The net-devices container is rebuilt from disk before the first library load starts.
            InitializeProjectDevicesContainer(view, logger);

            LoadLibrary();
        }

        private void OnMetaDataSelectedEvent(object sender, IViewableMetaData selectedComponentMetaData, string descriptionFileName)
        {
            DescriptionFileName = descriptionFileName;
            // Null metadata gives a null control, which makes the getter fall back to the empty
            // label.
            MetaDataControl = selectedComponentMetaData?.CreateMetaDataView();
        }

        private void LoadLibrary()
        {
            _libraryPresenter.LoadLibraryComponentsInfo();
        }

        private void LoadOnlineBase(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so library reloads, for example after components
            // are added, do not reload the online list.
            _libraryPresenter.Loaded -= LoadOnlineBase;
            _onlinePresenter.LoadOnlineComponentsInfo();
        }

        public System.Windows.Forms.Control[] GetLibraryTabs()
        {
            return new System.Windows.Forms.Control[]
            {
                _onlinePage,
                _libraryPage
            };
        }

        private void InitializeProjectDevicesContainer(IMacroContainer container, IMessageLog logger)
        {
            var netDevicesContainer = container.GetNetDevicesContainer();
            // Clearing drops entries from any earlier scan, so the map reflects only the files on
            // disk now.
            netDevicesContainer.Clear();

            if (!System.IO.Directory.Exists(Brand.Current.LocalNetDevicesPath))
                System.IO.Directory.CreateDirectory(Brand.Current.LocalNetDevicesPath);

            // Subfolders are searched as well.
            var deviceTypePacks = System.IO.Directory.GetFiles(Brand.Current.LocalNetDevicesPath, "*.dvtp",
                System.IO.SearchOption.AllDirectories);

            foreach (var path in deviceTypePacks)
            {
                try
                {
                    // Files that are not zip archives are skipped without logging.
                    if (!Zipper.IsZipped(path))
                        continue;
                    using (var stream = new System.IO.MemoryStream())
                    {
                        // Only the .mtd entry is extracted, into memory, and its metadata gives
                        // the pack's unique id.
                        Zipper.Decompress(path, stream, ".mtd");

                        var metadata = ComponentMetaDataBase.LoadFromStream(stream);
                        // For a duplicated id, the first file enumerated keeps the entry and each
                        // later file is deleted from disk. Which file counts as first follows the
                        // order GetFiles returns.
                        if (netDevicesContainer.ContainsKey(metadata.UniqueId))
                            System.IO.File.Delete(path);
                        else
                            netDevicesContainer[metadata.UniqueId] = path;
                    }
                }
                catch (Exception ex)
                {
                    // A pack that fails to read is logged by its message only, and the scan goes
                    // on with the next file.
                    logger.AddError(ex.Message);
                }
            }
        }
    }
}
