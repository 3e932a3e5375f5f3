/*
 * Hosts a device configuration window: the presenter's library pages become tabs, the supplied log
 * control fills the bottom panel, and the right panel shows the presenter's current metadata
 * control next to an embedded PDF description. Data goes from presenter to form through two
 * bindings, while tab switches go back by assigning the presenter's SelectedPage. The
 * parameterless constructor always runs first, because it builds the controls and sets _pdfView,
 * which the later steps use.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AxAcroPDFLib;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Форма конфигурации параметров устройства
    /// </summary>
    public sealed partial class ComponentManagerForm : NForm
    {
        private readonly ComponentManagerPresenter _presenter;

        public ComponentManagerForm()
        {
            InitializeComponent();
            closeNButton.Text = Resources.String224;
            // InitializeComponent creates only axAcroPDF1, while DescriptionFileName and
            // InitPdfView go through _pdfView, so it has to be set here before either is used.
            _pdfView = axAcroPDF1;
        }

        public ComponentManagerForm(ComponentManagerPresenter presenter, Control logControl)
            : this()
        {
            _presenter = presenter;

            // Each value of the presenter's MetaDataControl lands in SelectedPage, which keeps the
            // PDF viewer at index 0 of metaDataPanel and replaces the single control after it.
            var binding = new Binding("SelectedPage", _presenter, "MetaDataControl", false,
                    DataSourceUpdateMode.OnPropertyChanged);

            DataBindings.Add(binding);

            Binding pdfBinding = new Binding("DescriptionFileName", _presenter, "DescriptionFileName", false,
                    DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add(pdfBinding);

            managerNTabControl.SelectedTabChanged += (sender, args) =>
                    {
                        _presenter.SelectedPage = managerNTabControl.SelectedTab;
                    };
            GeneratePages(_presenter.GetLibraryTabs());
            logControl.Dock = DockStyle.Fill;
            logPanel.Controls.Add(logControl);

            InitPdfView();
            // GetManifestResourceStream returns null for an unknown resource name, and the using
            // block disposes the stream once the icon has been built.
            using (Stream stream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.logic.ico"))
            {
                Icon = new Icon(stream);
            }
        }

        private void InitPdfView()
        {
            _pdfView.setShowToolbar(false);
            _pdfView.setShowScrollbars(false);
            _pdfView.setPageMode("none");
        }

        /// <summary>
        /// Добавляет набор страниц
        /// </summary>
        /// <param name="pages">Страницы</param>
        private void GeneratePages(IEnumerable<Control> pages)
        {
            foreach (Control page in pages)
            {
                page.Dock = DockStyle.Fill;
                // The tab caption is the page control's Name, and tabs keep the order in which the
                // presenter returns the pages.
                NTabPage tabPage = new NTabPage
                {
                    Text = page.Name
                };

                tabPage.Controls.Add(page);
                managerNTabControl.TabPages.Add(tabPage);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
