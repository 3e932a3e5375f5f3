/*
 * WinForms panel that shows a tree view above a status label and hands all user input to a
 * presenter. Assigning Presenter gives the presenter the tree's node collection and makes the
 * presenter the binding source's data. The panel's StatusLineText and PanelTitle are then bound to
 * the presenter's properties of the same names. Those bindings drive the label text and the
 * caption of the nearest enclosing docking panel. Tree notifications and key presses go straight
 * to the presenter, so Presenter must be set before the user can interact with the tree.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public class UsagesPanelView : UserControl
    {
        private readonly BindingSource _bindingSource;
        private IUsagesPanelPresenter _presenter;
        private NTreeViewEx nTreeViewEx1;
        private Label label1;
        /// <summary>
        /// Owns the binding source and is disposed with the control.
        /// </summary>
        private IContainer container = new Container();

        public UsagesPanelView()
        {
            InitializeComponent();
            _bindingSource = new BindingSource(container);
            // Binds this control's property to the presenter property of the same name; the source
            // has no data until Presenter is assigned.
            DataBindings.Add("StatusLineText", _bindingSource, nameof(StatusLineText), false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add("PanelTitle", _bindingSource, nameof(PanelTitle), false, DataSourceUpdateMode.OnPropertyChanged);
            nTreeViewEx1.ItemNotify += OnNTreeViewExItemNotify;
            nTreeViewEx1.KeyDown += OnNTreeViewExKeyDown;
            nTreeViewEx1.EnableHiddenItemTooltips = false;
        }

        private void OnNTreeViewExKeyDown(object? sender, KeyEventArgs e)
        {
            _presenter.HandleKeyPress(e);
        }

        private void OnNTreeViewExItemNotify(object? sender, NLightUIItemNotifyData data)
        {
            switch (data.NotifyCode)
            {
                case 11:
                    // A sender that is not an NTreeNode is passed on as null.
                    _presenter.SelectedTreeNode = data.Sender as NTreeNode;
                    break;
                case 15:
                    _presenter.DoubleClickByTreeNode(data.Sender);
                    break;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                container?.Dispose();
            }
            base.Dispose(disposing);
        }
        public string PanelTitle
        {
            get
            {
                // Uses the first NDockingPanel among GetParents results; with none, the getter
                // returns null and the setter does nothing.
                return this.GetParents().OfType<Nevron.UI.WinForm.Docking.NDockingPanel>().FirstOrDefault()?.Text;
            }
            set
            {
                var panel = this.GetParents().OfType<Nevron.UI.WinForm.Docking.NDockingPanel>().FirstOrDefault();
                if (panel != null)
                {
                    panel.Text = value;
                }
            }
        }
        public IUsagesPanelPresenter Presenter
        {
            get => _presenter;
            set
            {
                // A null value throws before any state changes; a value that does not implement
                // INotifyPropertyChanged throws at the cast below, after the binding source has
                // already been switched to it.
                this._presenter = value ?? throw new ArgumentNullException(nameof(Presenter));
                _presenter.TreeNodeCollection = nTreeViewEx1.Nodes;
                _bindingSource.DataSource = value;
                // Pushes the new presenter's current values into the bound properties at once.
                _bindingSource.ResetBindings(false);
                this.ReadBindingsOnPropertyChanged((INotifyPropertyChanged)value);
            }
        }
        public string StatusLineText
        {
            get => label1.Text;
            set => label1.Text = value;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            nTreeViewEx1 = new NTreeViewEx();
            SuspendLayout();
            // 
            // label1
            // 
            label1.Dock = DockStyle.Bottom;
            label1.Location = new System.Drawing.Point(0, 175);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(462, 23);
            label1.TabIndex = 0;
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nTreeViewEx1
            // 
            nTreeViewEx1.Dock = DockStyle.Fill;
            nTreeViewEx1.ItemTextProcessMode = (ItemTextProcessMode)3;
            nTreeViewEx1.Location = new System.Drawing.Point(0, 0);
            nTreeViewEx1.Name = "nTreeViewEx1";
            nTreeViewEx1.Size = new System.Drawing.Size(462, 175);
            nTreeViewEx1.TabIndex = 1;
            nTreeViewEx1.Text = "treeView";
            // 
            // UsagesPanelView
            // 
            Controls.Add(nTreeViewEx1);
            Controls.Add(label1);
            Name = "UsagesPanelView";
            Size = new System.Drawing.Size(462, 198);
            ResumeLayout(false);
        }
    }
}
