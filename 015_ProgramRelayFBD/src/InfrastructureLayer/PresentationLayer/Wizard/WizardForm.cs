/*
 * WinForms dialog that walks through an ordered list of IWizardPage objects, with current indexing
 * the page on screen. Next asks the current page to StepForward, moves on past pages flagged
 * IsSkip, passes the page's Tag to the new page, and decides whether Next or Finish is shown.
 * Previous walks back over skipped pages, Repeat jumps to the second page, and Finish asks the
 * page to Finish, then closes with OK and the page's Tag. Each shown page is put into the content
 * panel and the form is resized to fit it. Cancelling notifies the current page, and disposing the
 * form disposes the presenter and every page.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Wizard
{
    public class WizardForm : Nevron.UI.WinForm.Controls.NForm, IWizardView, IWizard, IWizardDynamic
    {
        /// <summary>
        /// Pages in display order; current is an index into this list.
        /// </summary>
        private readonly List<IWizardPage> _pages;
        private int current;

        public event EventHandler Initializing;

        /// <summary>
        /// True when current is the last index, for example current 2 with three pages.
        /// </summary>
        public bool IsFinishPage => current + 1 == _pages.Count;
        public bool IsFirstPage => current <= 0;
        public IWin32Window Window => this;
        public List<IWizardPage> Pages => _pages;

        public WizardForm()
        {
            InitializeComponent();
            var presenter = new WizardPresenter(this);
            // The cancel button sets DialogResult to Cancel, so closing that way calls OnCancel on
            // the shown page; ElementAtOrDefault yields null rather than throwing if current is
            // out of range.
            FormClosing += (sender, args) =>
            {
                if (DialogResult == DialogResult.Cancel)
                    _pages.ElementAtOrDefault(current)?.OnCancel();
            };

            // The form owns its pages: every page still in the list is disposed with the form.
            Disposed += (a, b) =>
            {
                presenter.Dispose();
                foreach (var p in _pages)
                {
                    p.Dispose();
                }
            };
        }

        /// <summary>
        /// Each page gets this form as its Wizard. With fewer than two pages, Finish is shown
        /// instead of Next. Previous starts disabled on the first page.
        /// </summary>
        public WizardForm(IWizardPage[] pages, object tag) : this()
        {
            _pages = new List<IWizardPage>(pages);
            Tag = tag;
            foreach (IWizardPage page in pages)
            {
                page.Wizard = this;
            }

            SetFinish(pages.Length < 2);
            buttonPrev.Enabled = false;
            Initializing?.Invoke(this, EventArgs.Empty);
        }

        private void OnWizardPrev(object sender, EventArgs e)
        {
            // A local copy is used so the field changes only after the target page's
            // OnGoingToPrevious has succeeded; if it throws, the wizard stays where it was.
            var current = this.current;
            IWizardPage page = null;
            // Steps back at least once and keeps going over skipped pages, but stops at index 0
            // even when that page is skipped; for example, from 3 with pages 2 and 1 skipped it
            // lands on 0.
            do
            {
                page = _pages[--current];
            }
            while (page.IsSkip && current > 0);

            try
            {
                page.OnGoingToPrevious();
                flowLayoutPanel.SuspendLayout();
                this.current = current;
                // Going back always shows Next and hides Finish; Previous stays enabled only above
                // index 0.
                buttonNext.Visible = true;
                buttonPrev.Enabled = this.current > 0;
                buttonFinish.Visible = false;
                SetContent(page);
                flowLayoutPanel.ResumeLayout(true);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation,
                    this);
            }
        }

        private void OnWizardRepeat(object sender, EventArgs e)
        {
            // Goes to index 1 when there are two or more pages and to 0 otherwise, ignoring
            // IsSkip. The field is set before the callback, so it stays changed even if
            // OnGoingToPrevious throws.
            current = _pages.Count > 1 ? 1 : 0;
            var page = _pages[current];

            try
            {
                page.OnGoingToPrevious();
                flowLayoutPanel.SuspendLayout();
                buttonNext.Visible = true;
                buttonPrev.Enabled = current > 0;
                buttonFinish.Visible = false;
                repeatButton.Visible = false;
                SetContent(page);
                flowLayoutPanel.ResumeLayout(true);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation,
                    this);
            }
        }

        private void OnWizardNext(object sender, EventArgs e)
        {
            FireWizardNext();
        }

        public void FireWizardNext()
        {
            FireWizardNext(null);
        }

        /// <summary>
        /// A null finished lets the position decide between Next and Finish, true forces Finish and
        /// false forces Next. A disabled Next ignores the call, and a false StepForward keeps the
        /// current page. Exceptions are shown in a message box.
        /// </summary>
        public void FireWizardNext(bool? finished)
        {
            if (!buttonNext.Enabled)
                return;

            try
            {
                var page = _pages[current];
                if (!page.StepForward())
                    return;

                StepForward(page, finished);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
            }
        }

        public void StepForward(IWizardPage previousPage, bool? finished)
        {
            var page = _pages[current];
            // The page being left is told first, then current moves forward at least one place,
            // over skipped pages but not past the last one; for example, from 0 with page 1
            // skipped it lands on 2.
            page.OnGoingToNext();

            while ((page = _pages[++current]).IsSkip && !IsFinishPage)
            {
                continue;
            }

            // The previous page's Tag is carried forward, so data gathered so far follows the
            // user.
            page.Tag = previousPage.Tag;
            flowLayoutPanel.SuspendLayout();
            // True means Next stays; for example, landing on index 2 of three pages gives 3 < 3,
            // which is false, so Finish is shown.
            var enableFinish = !finished.HasValue ? current + 1 < _pages.Count : !finished.Value;
            SetFinish(!enableFinish);
            buttonPrev.Enabled = true;
            // OnGoneToNext runs before SetContent, so the page is prepared before it is activated.
            page.OnGoneToNext();
            SetContent(page);
            flowLayoutPanel.ResumeLayout(true);
        }

        private void OnWizardFinish(object sender, EventArgs e)
        {
            var page = _pages[current];
            try
            {
                // A false Finish keeps the wizard open.
                if (!page.Finish())
                    return;

                Finish(page.Tag);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
            }
        }

        public void Finish(object tag)
        {
            Tag = tag;
            // DialogResult is OK before Close, so the FormClosing handler does not call OnCancel;
            // the caller reads the result from Tag.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows Finish or Next, never both, and shows Previous again if an earlier call such as
        /// ShowCancelOnly hid it; the Enabled state of Previous is left as it was.
        /// </summary>
        public void SetFinish(bool finished)
        {
            buttonFinish.Visible = finished;
            buttonNext.Visible = !finished;

            if (!buttonPrev.Visible)
                buttonPrev.Visible = true;
        }

        public void ShowCancelOnly(bool isShowPrev)
        {
            buttonFinish.Visible = false;
            buttonNext.Visible = false;
            buttonPrev.Visible = isShowPrev;
        }

        public void ShowFinishOnly(bool isShowPrev)
        {
            buttonFinish.Visible = true;
            buttonNext.Visible = false;
            // nButton1 is the cancel button, so this leaves only Finish and optionally Previous.
            nButton1.Visible = false;
            buttonPrev.Visible = isShowPrev;
        }

        public void SetVisiblePrevButton(bool visibled)
        {
            buttonPrev.Visible = visibled;
        }

        public void SetVisibleNextButton(bool visibled)
        {
            buttonNext.Visible = visibled;
        }

        public void SetVisibleRepeatButton(bool visibled)
        {
            repeatButton.Visible = visibled;
        }

        public void SetVisibleCancelButton(bool visibled)
        {
            nButton1.Visible = visibled;
        }

        /// <summary>
        /// The old page control is only removed from the panel, not disposed. The form then grows
        /// or shrinks by the gap between the panel's preferred and actual size; for example,
        /// preferred width 500 and width 400 add 97 to the form width.
        /// </summary>
        public void SetContent(IWizardPage page)
        {
            Text = page.Title;
            content.SuspendLayout();
            content.Controls.Clear();
            try
            {
                content.Controls.Add(page as Control);

                page.Activate();
                var widthDifference = content.PreferredSize.Width - content.Width - 3;
                var heightDifference = content.PreferredSize.Height - content.Height;
                Size = new Size(Width + widthDifference, Height + heightDifference);
            }
            catch (ArgumentException ex)
            {
                // On an ArgumentException the panel is emptied and the error is rethrown with the
                // page's type name.
                content.Controls.Clear();
                throw new ArgumentException(string.Format(Resources.CanNotLoadPage, page.GetType().Name), ex);
            }
            finally
            {
                content.ResumeLayout();
            }
        }

        public void AddPages(IEnumerable<IWizardPage> pages)
        {
            // The pages are materialized once so a lazy sequence is not enumerated twice; they are
            // appended at the end of the list.
            var array = pages.ToArray();
            _pages.AddRange(array);
            foreach (IWizardPage wizardPage in array)
            {
                wizardPage.Wizard = this;
            }
        }

        public void RemovePages(IEnumerable<IWizardPage> pages)
        {
            // The input is copied first, so passing the page list itself does not change it while
            // iterating. Removed pages are not disposed, and current is not adjusted.
            foreach (var page in new List<IWizardPage>(pages))
            {
                _pages.Remove(page);
            }
        }

        public void RemoveAllPagesAfter(IWizardPage page)
        {
            // Removes and disposes every page after the given one; if that page is not in the
            // list, SkipWhile passes over everything and nothing is removed.
            foreach (var p in _pages.SkipWhile(p => p != page).Skip(1).ToList())
            {
                _pages.Remove(p);
                p.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Pages and the presenter are disposed by the Disposed handler, not here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardForm));
            flowLayoutPanel = new FlowLayoutPanel();
            nButton1 = new Nevron.UI.WinForm.Controls.NButton();
            buttonNext = new Nevron.UI.WinForm.Controls.NButton();
            buttonFinish = new Nevron.UI.WinForm.Controls.NButton();
            buttonPrev = new Nevron.UI.WinForm.Controls.NButton();
            tableLayoutPanel1 = new TableLayoutPanel();
            content = new Panel();
            repeatButton = new Nevron.UI.WinForm.Controls.NButton();
            flowLayoutPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(flowLayoutPanel, "flowLayoutPanel");
            flowLayoutPanel.Controls.Add(nButton1);
            flowLayoutPanel.Controls.Add(buttonNext);
            flowLayoutPanel.Controls.Add(buttonFinish);
            flowLayoutPanel.Controls.Add(buttonPrev);
            flowLayoutPanel.Controls.Add(repeatButton);
            flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // nButton1
            // 
            nButton1.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(nButton1, "nButton1");
            nButton1.Name = "nButton1";
            nButton1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            nButton1.Palette.BlendStyle = Nevron.UI.BlendStyle.SolidGlow;
            nButton1.Palette.Window = Color.FromArgb(245, 245, 245);
            nButton1.UseVisualStyleBackColor = false;
            // 
            // buttonNext
            // 
            resources.ApplyResources(buttonNext, "buttonNext");
            buttonNext.Name = "buttonNext";
            buttonNext.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            buttonNext.Palette.BlendStyle = Nevron.UI.BlendStyle.SolidGlow;
            buttonNext.Palette.Window = Color.FromArgb(245, 245, 245);
            buttonNext.UseVisualStyleBackColor = false;
            buttonNext.Click += OnWizardNext;
            // 
            // buttonFinish
            // 
            resources.ApplyResources(buttonFinish, "buttonFinish");
            buttonFinish.Name = "buttonFinish";
            buttonFinish.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            buttonFinish.Palette.BlendStyle = Nevron.UI.BlendStyle.SolidGlow;
            buttonFinish.Palette.Window = Color.FromArgb(245, 245, 245);
            buttonFinish.UseVisualStyleBackColor = false;
            buttonFinish.Click += OnWizardFinish;
            // 
            // buttonPrev
            // 
            resources.ApplyResources(buttonPrev, "buttonPrev");
            buttonPrev.Name = "buttonPrev";
            buttonPrev.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            buttonPrev.Palette.BlendStyle = Nevron.UI.BlendStyle.SolidGlow;
            buttonPrev.Palette.Window = Color.FromArgb(245, 245, 245);
            buttonPrev.UseVisualStyleBackColor = false;
            buttonPrev.Click += OnWizardPrev;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            // Mono's TableLayoutPanel refuses the layout settings of a resx, so the rows take their
            // styles here: the page fills the window above the buttons.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Controls.Add(flowLayoutPanel, 0, 1);
            tableLayoutPanel1.Controls.Add(content, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // content
            // 
            content.BackColor = Color.Transparent;
            resources.ApplyResources(content, "content");
            content.Name = "content";
            // 
            // repeatButton
            // 
            resources.ApplyResources(repeatButton, "repeatButton");
            repeatButton.Name = "repeatButton";
            repeatButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            repeatButton.Palette.BlendStyle = Nevron.UI.BlendStyle.SolidGlow;
            repeatButton.Palette.Window = Color.FromArgb(245, 245, 245);
            repeatButton.UseVisualStyleBackColor = false;
            repeatButton.Click += OnWizardRepeat;
            // 
            // WizardForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WizardForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            flowLayoutPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);

        }

        private FlowLayoutPanel flowLayoutPanel;
        private Nevron.UI.WinForm.Controls.NButton nButton1;
        private Nevron.UI.WinForm.Controls.NButton buttonNext;
        private Nevron.UI.WinForm.Controls.NButton buttonPrev;
        private Nevron.UI.WinForm.Controls.NButton buttonFinish;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel content;
        private Nevron.UI.WinForm.Controls.NButton repeatButton;

        #region IWizardView Members

        /// <summary>
        /// Maps the interface's Load onto the form's Load event.
        /// </summary>
        event EventHandler IWizardView.Load
        {
            add => Load += value;
            remove => Load -= value;
        }

        object IWizardView.Tag
        {
            get => Tag;
            set => Tag = value;
        }

        void IWizard.Close()
        {
            Close();
        }

        #endregion
    }
}
