/*
 * Shows a dialog that lets the user choose between two firmware pages, one per tab, and confirm
 * with a button. The constructor drops the tab of any null page and sets the presenter's
 * CurrentPage to the first non-null page. It then binds ContentControl to CurrentPage, so a tab
 * change updates the presenter and the binding swaps the page shown in panel2. The button calls
 * the presenter's OnOk and closes the dialog only if that call does not throw.
 */
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD;
using ProgramRelayFBD.Properties;
using MVP;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class SelectFirmwareForm : NForm
    {
        private readonly IList<Control> _pages;
        private IContainer components;
        private NButton nButton1;
        private Panel panel1;
        private NNumericUpDown nNumericUpDown1;
        private Label label1;
        private NTabStrip nTabStrip1;
        private Panel panel2;

        public SelectFirmwareForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Expects exactly two slots, either of which may be null; for a null slot the tab at the
        /// same index is removed.
        /// </summary>
        internal SelectFirmwareForm(SelectFirmwarePresenter presenter,
            IList<Control> pages) : this()
        {
            if (pages == null)
                throw new ArgumentNullException(nameof(pages));
            if (pages.Count != 2)
                throw new ArgumentException(Resources.FirmwarePagesAtLeastOne);
            for (var i = 0; i < 2; i++)
            {
                if (pages[i] == null)
                {
                    // The remaining tabs keep the same order as the non-null pages, which the
                    // SelectedTabChanged handler relies on when it maps an index to a page.
                    nTabStrip1.Tabs.RemoveAt(i);
                }
            }
            // InitializeComponent never creates this container, so a form made with the
            // parameterless constructor has none and Dispose skips it; the BindingSource below is
            // owned by this container and disposed with it.
            components = new Container();
            _pages = pages;
            presenter.CurrentPage = pages.First(p => p != null);
            var source = new BindingSource(components) { { presenter } };

            DataBindings
                .Add(BaseViewModel.GetPropertyName<Control>(() => ContentControl),
                source,
                BaseViewModel.GetPropertyName<Control>(() => presenter.CurrentPage),
                false,
                DataSourceUpdateMode.OnPropertyChanged);
            this.ReadBindingsOnPropertyChanged(presenter);

            nButton1.Click += (a, b) =>
            {
                try
                {
                    presenter.OnOk();
                    // Reached only when OnOk returns normally; on an exception the message box is
                    // shown and DialogResult stays unset, so the dialog stays open.
                    DialogResult = DialogResult.OK;
                }
                catch (Exception e)
                {
                    MessageBoxEx.Show(e.Message, Brand.Current.AppTitle,
                        MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
                    return;
                }
            };

            nTabStrip1.SelectedTabChanged += (a, b) =>
            {
                // The tab index is looked up among the non-null pages: with pages [null, p], one
                // tab is left at index 0, and it selects p.
                presenter.CurrentPage = _pages.Where(p => p != null).ElementAt(nTabStrip1.SelectedIndex);
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [Bindable(true, BindingDirection.OneWay)]
        public Control ContentControl
        {
            get
            {
                return panel2.Controls[0];
            }
            set
            {
                var pages = panel2.Controls;

                // Setting the page already shown does nothing, so a repeated binding update does
                // not clear and re-add it.
                if (pages.IndexOf(value) >= 0)
                    return;

                // Clear removes the old page without disposing it, so the same page can be shown
                // again when its tab is selected.
                pages.Clear();
                value.Dock = DockStyle.Fill;
                pages.Add(value);
            }
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SelectFirmwareForm));
            nButton1 = new NButton();
            panel1 = new Panel();
            label1 = new Label();
            nNumericUpDown1 = new NNumericUpDown();
            nTabStrip1 = new NTabStrip();
            panel2 = new Panel();
            panel1.SuspendLayout();
            ((ISupportInitialize)nNumericUpDown1).BeginInit();
            SuspendLayout();
            // 
            // nButton1
            // 
            resources.ApplyResources(nButton1, "nButton1");
            nButton1.Name = "nButton1";
            nButton1.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(nButton1);
            panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // nNumericUpDown1
            // 
            resources.ApplyResources(nNumericUpDown1, "nNumericUpDown1");
            nNumericUpDown1.Name = "nNumericUpDown1";
            // 
            // nTabStrip1
            // 
            resources.ApplyResources(nTabStrip1, "nTabStrip1");
            nTabStrip1.Name = "nTabStrip1";
            nTabStrip1.Selectable = true;
            nTabStrip1.Tabs.AddRange(new NTab[]
            {
                new NTab(Jalmenex.ExternalInterfaces.Properties.Resources.Device, null, -1),
                new NTab(ProgramRelayFBD.Properties.Resources.ExtensionModuleShort, null, -1)
            });
            // 
            // panel2
            // 
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // SelectFirmwareForm
            // 
            AcceptButton = nButton1;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel2);
            Controls.Add(nTabStrip1);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectFirmwareForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            panel1.ResumeLayout(false);
            ((ISupportInitialize)nNumericUpDown1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
