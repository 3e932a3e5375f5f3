/*
 * A modal dialog shows a tree of interfaces on the left and, on the right, an optional top control
 * above a main control, both chosen by the presenter's view model. ShowDialog wires everything
 * before opening: it hands the tree's node collection to the presenter, binds the read button and
 * both content slots to the view model through one BindingSource, and rereads those bindings on
 * every PropertyChanged. Null content is swapped for a placeholder control, which hides the top
 * panel or fills the main panel. Window size and splitter position are restored on Load and stored
 * when the form closes.
 */
using Nevron.UI.WinForm.Controls;

using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using static Jalmenex.ExternalInterfaces.ExtensionNevronMethods;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class DeviceSettingsView : NForm, IDeviceSetingsView
    {
        /// <summary>
        /// Placeholder used in place of null content. Both Format handlers substitute it, and the
        /// TopContentControl setter compares against it to hide the top panel. It is created in the
        /// constructor and disposed with the form.
        /// </summary>
        readonly Control _nullableControl;

        [Bindable(true, BindingDirection.OneWay)]
        public Control MainContentControl
        {
            // Returns the first child of mainPanel, or null when the panel is empty; the setter
            // keeps at most one child.
            get => mainPanel.Controls.OfType<Control>().FirstOrDefault();
            set
            {
                var controlCollection = mainPanel.Controls;
                // Bindings are reread on every view model change, so without this check each
                // change would clear and re-add the control already shown.
                if (controlCollection.IndexOf(value) >= 0)
                    return;

                mainPanel.SuspendLayout();

                // The control is sized to the panel interior minus a border on each side before it
                // is added, and Dock Fill keeps it fitted afterwards. With a 400-pixel panel and a
                // 1-pixel border, the width is 398.
                value.Dock = DockStyle.Fill;
                value.SetBounds(
                    x: 0,
                    y: 0,
                    width: mainPanel.Bounds.Width - SystemInformation.BorderSize.Width * 2,
                    height: mainPanel.Height - SystemInformation.BorderSize.Height * 2);

                // Clear only detaches the previous control; it is not disposed here.
                controlCollection.Clear();
                controlCollection.Add(value);

                mainPanel.ResumeLayout();
            }
        }

        [Bindable(true, BindingDirection.OneWay)]
        public Control TopContentControl
        {
            get => topPanel.Controls.OfType<Control>().FirstOrDefault();
            set
            {
                var controlCollection = topPanel.Controls;
                if (controlCollection.IndexOf(value) >= 0)
                    return;

                // The size handler is removed from the outgoing control so a detached control can
                // no longer resize the top panel.
                foreach (var item in controlCollection.OfType<Control>())
                {
                    item.SizeChanged -= OnTopControlSizeChanged;
                }
                controlCollection.Clear();

                // The placeholder means there is no top content, so the panel stays empty and
                // hidden and the placeholder is never subscribed.
                if (value == _nullableControl)
                {
                    topPanel.Visible = false;
                    return;
                }

                topPanel.Visible = true;
                // The panel height matches the content height, and the SizeChanged subscription
                // below keeps it matched.
                topPanel.ClientSize = new Size(topPanel.ClientSize.Width, value.Height);
                controlCollection.Add(value);

                value.Dock = DockStyle.Top;
                value.SizeChanged += OnTopControlSizeChanged;
            }
        }

        /// <summary>
        /// Keeps the top panel's client height equal to the top control's height and leaves its
        /// width unchanged.
        /// </summary>
        void OnTopControlSizeChanged(object sender, EventArgs e)
        {
            if (sender is Control control) 
            {
                topPanel.ClientSize = new Size(topPanel.ClientSize.Width, control.Height);
            }
        }

        public DeviceSettingsView()
        {
            InitializeComponent();
            // The designer leaves components null, so it is created here. The BindingSource in
            // ShowDialog registers in it, and the designer Dispose then releases it.
            components = new System.ComponentModel.Container();
            _nullableControl = new NotSettingsView();
        }

        public IWin32Window Window => this;

        /// <summary>
        /// Adds the bindings and handlers, then shows the form modally over owner; the call returns
        /// only after the dialog closes.
        /// </summary>
        public void ShowDialog(DeviceSettingsPresenter presenter, IWin32Window owner)
        {
            presenter.SetTreeNodeCollection(treeInterfaces.Nodes);

            // This one BindingSource over the view model feeds every binding below.
            BindingSource bindingSource = new BindingSource(components) { presenter.ViewModel };

            readButton.DataBindings.Add("Enabled", bindingSource, "ReadButtonEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            readButton.DataBindings.Add("Visible", bindingSource, "ReadButtonVisible", false, DataSourceUpdateMode.OnPropertyChanged);

            var mainBinding = new Binding(propertyName: nameof(MainContentControl), dataSource: bindingSource, dataMember: "CurrentMainContent", formattingEnabled: false, dataSourceUpdateMode: DataSourceUpdateMode.OnPropertyChanged);
            // A null CurrentMainContent becomes the placeholder, so the setter is handed a control
            // rather than null.
            mainBinding.Format += (_, args) =>
            {
                if (args.Value == null)
                    args.Value = _nullableControl;
            };

            DataBindings.Add(mainBinding);

            Binding topBinding = new Binding(propertyName: nameof(TopContentControl), dataSource: bindingSource, dataMember: "CurrentTopContent", formattingEnabled: false, dataSourceUpdateMode: DataSourceUpdateMode.OnPropertyChanged);

            topBinding.Format += (_, args) =>
            {
                if (args.Value == null)
                    args.Value = _nullableControl;
            };
            DataBindings.Add(topBinding);

            // The second splitter is visible only while CurrentTopContent is non-null, because the
            // Format handler turns the content into a bool.
            Binding topBindingSplitterVisible = new Binding("Visible", bindingSource, "CurrentTopContent", false, DataSourceUpdateMode.OnPropertyChanged);
            topBindingSplitterVisible.Format += (_, args) => args.Value = args.Value != null;
            nSplitter2.DataBindings.Add(topBindingSplitterVisible);

            // Mono's bindings do not follow PropertyChanged, so each change of the view model is
            // read into the contents and the read button (the setters skip a control already shown).
            presenter.ViewModel.PropertyChanged += (_, _) =>
            {
                // Only the form's own bindings and the read button's bindings are reread. The
                // splitter binding sits on nSplitter2 and is not in either list.
                foreach (var binding in DataBindings.Cast<Binding>().Concat(readButton.DataBindings.Cast<Binding>()))
                    binding.ReadValue();
            };

            readButton.Click += (a, b) =>
            {
                // The click does not await the read. Only a faulted task continues, and it does so
                // on the UI synchronization context so the error dialog is shown from the UI
                // thread.
                presenter
                    .ReadParametersAsync(presenter.GetSelectedTreeNode())
                    .ContinueWith(t => presenter.ShowErrorMessageWithDetails(t.Exception, this),
                        CancellationToken.None,
                        TaskContinuationOptions.OnlyOnFaulted,
                        TaskScheduler.FromCurrentSynchronizationContext());
            };

            // Forwards tree notifications together with the current selection and this form as the
            // message owner.
            treeInterfaces.ItemNotify += (_, data) => presenter.HandleTreeInterfacesItemNotify(data, treeInterfaces.SelectedNodes, this);

            Load += (a, b) =>
            {
                try
                {
                    // This handler is added after the designer's Load handler, so saved window
                    // settings are applied before nodes are loaded. A failure while building nodes
                    // is shown to the user and does not propagate.
                    treeInterfaces.Nodes.AddRange(presenter.GetTreeNodes().ToArray());
                }
                catch (Exception ex)
                {
                    presenter.ShowErrorMessageWithDetails(ex, this);
                }
            };

            Disposed += (a,b) => 
            {
                // Every tree node is disposed, then the presenter, then the placeholder.
                foreach (var node in treeInterfaces.Nodes.GetAllTreeNodes())
                    node.Dispose();
                presenter.Dispose();
                _nullableControl.Dispose();
            };

            FormClosing += (_, args) =>
            {
                // Validate commits a pending edit in the focused control before the presenter
                // handles closing through args.
                Validate();
                presenter.HandleFormClosing(args, this);
                SaveWindowSettings();
            };

            ShowDialog(owner);
        }

        private void SaveWindowSettings()
        {
            // When the window is maximized or minimized, RestoreBounds gives its normal size, so
            // that size is what gets stored.
            Properties.Settings.Default.DeviceSettingsViewSize = (WindowState == FormWindowState.Normal) ? Size : RestoreBounds.Size;
            Properties.Settings.Default.DeviceSettingsViewSplitPosition = nSplitter1.SplitPosition;
        }

        private void DeviceSettingsView_Load(object sender, EventArgs e)
        {
            LoadWindowSettings();
        }

        private void LoadWindowSettings()
        {
            Size = Properties.Settings.Default.DeviceSettingsViewSize;
            nSplitter1.SplitPosition = Properties.Settings.Default.DeviceSettingsViewSplitPosition;
        }
    }
}
