/*
 * Keeps one list of display screens for the project and connects it to a manager panel, to editor
 * tabs, to JSON project data and to the build. The manager panel holds a tree and an add button;
 * it is built on the first command click and reused until ReleaseVisualizationResources drops it.
 * Each screen opens in a multiline text box whose edits write straight back into that screen's
 * lines. Compiling copies the current list into a ScreensVisualObject with the code page encoding
 * of the device. Initialize must run first, because adding or editing a screen calls the host, and
 * tabs are found only after GetCommands has supplied the dock manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Visualization.Models;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;

namespace Jalmenex.Visualization
{
    /// <summary>
    /// The visualization module: the screens of the device's display, their manager in a panel of
    /// the main window and their editors in document tabs. The program loads it by class name from
    /// its file beside the program for devices that have a display.
    /// </summary>
    public sealed class VisualizationAdapter : IModuleVisualization, IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
        /// <summary>
        /// This list is cleared and refilled in place; tree nodes and editor tabs point to its
        /// ScreenModel objects through their Tag.
        /// </summary>
        private readonly List<ScreenModel> _screens = new List<ScreenModel>();
        private IMainFrameFacade _mainFrameFacade;
        private IHostContract _host;
        private NDockManager _dockManager;
        /// <summary>
        /// Stays Encoding.Default until a device description with a positive code page is read.
        /// </summary>
        private Encoding _encoding = Encoding.Default;
        private NDockingPanel _panel;
        private Control _content;
        private TreeView _tree;
        /// <summary>
        /// Keeps the state set while no panel exists, so that a panel built later starts enabled or
        /// disabled to match.
        /// </summary>
        private bool _isScreenManagerEnabled = true;

        /// <summary>
        /// The host is stored before the reload, because the reload reads the code page from the
        /// host when it is an IDeviceDescriptor.
        /// </summary>
        public void Initialize(IMainFrameFacade mainFrameFacade, IHostContract host, IEventAggregator eventAggregator)
        {
            _mainFrameFacade = mainFrameFacade;
            _host = host;
            ReloadVisualizationResources();
        }

        /// <summary>
        /// The list is empty when the name is made, so the single screen is always named "Экран 1".
        /// </summary>
        public void InitializeScreensManager(bool isFirstScreenHomePage)
        {
            _screens.Clear();
            _screens.Add(new ScreenModel { Name = GetNewScreenName(), IsHomePage = isFirstScreenHomePage });
            UpdateTree();
        }

        /// <summary>
        /// This is an iterator, so the dock manager is stored only when the sequence is enumerated;
        /// until then, ShowScreen and ReleaseResources find no open tabs.
        /// </summary>
        public IEnumerable<NCommand> GetCommands(NDockManager dockManager)
        {
            _dockManager = dockManager;
            var command = new NCommand(new NCommandProperties { Text = "Менеджер экранов" });
            command.Click += (_, _) => ShowScreensManager();
            yield return command;
        }

        /// <summary>
        /// The screens go into the program as they are now; later edits reach the device with the
        /// next build.
        /// </summary>
        public IVisualObject Compiling(IBuilderFacade builderFacade) => new ScreensVisualObject(_screens.ToList(), _encoding);

        public IEnumerable<byte> SerializeToJson() => JsonSerializer.SerializeToUtf8Bytes(_screens, JsonOptions);

        /// <summary>
        /// Ids, names, home flags and lines come back as saved; the tree is refilled only if the
        /// panel has already been built.
        /// </summary>
        public void DeserializeFromJson(IEnumerable<byte> data)
        {
            var screens = JsonSerializer.Deserialize<List<ScreenModel>>(data.ToArray());
            _screens.Clear();
            _screens.AddRange(screens);
            UpdateTree();
        }

        public void Deserialize(IEnumerable<byte> data) => throw new NotSupportedException("Экраны проекта первого формата не читаются.");

        public void UpdateByDisplayDescriptor(DeviceDescription deviceDescription, string temporaryPath) => _encoding = GetEncoding(deviceDescription);

        /// <summary>
        /// The screens show text only and hold no variables.
        /// </summary>
        public IEnumerable<BaseReferenceToVariableDescriptor> SelectVisualizationReferencesFrom(IEnumerable<BaseReferenceToVariableDescriptor> references)
            => Enumerable.Empty<BaseReferenceToVariableDescriptor>();

        public void ImportStyle(Stream styleStream) => throw new NotSupportedException("Стили экранов не поддерживаются.");

        /// <summary>
        /// The tabs of the screens close with them.
        /// </summary>
        public void ReleaseResources()
        {
            ReleaseVisualizationResources();
            // Only tabs whose Tag is a screen still in the list are closed, so this must happen
            // before the list is cleared; tabs of other modules stay open.
            foreach (var document in _dockManager?.DocumentManager.Documents.Where(item => item.Client?.Tag is ScreenModel screen && _screens.Contains(screen)) ?? Enumerable.Empty<NUIDocument>())
                _dockManager.DocumentManager.RemoveDocument(document);
            _screens.Clear();
        }

        /// <summary>
        /// The screens manager is built again when it is shown next.
        /// </summary>
        public void ReleaseVisualizationResources()
        {
            // Nothing is built yet, or it was already released, so a second call does nothing.
            if (_panel == null)
                return;
            _panel.Close();
            _panel.Dispose();
            _panel = null;
            _content = null;
            _tree = null;
        }

        /// <summary>
        /// When the host is not an IDeviceDescriptor or has no description, GetEncoding falls back
        /// to Encoding.Default.
        /// </summary>
        public void ReloadVisualizationResources() => _encoding = GetEncoding((_host as IDeviceDescriptor)?.GetDeviceDescription());

        public void DisableScreenManager() => SetScreenManagerEnabled(false);

        public void EnableScreenManager() => SetScreenManagerEnabled(true);

        /// <summary>
        /// The result is the sum of the two counts; for example, 120 bytes of screens and 16 bytes
        /// of constants give 136.
        /// </summary>
        public int GetAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData)
            => visualizationData.Count + constantData.Count;

        public void Dispose() => ReleaseResources();

        private void ShowScreensManager()
        {
            if (_panel == null)
            {
                _tree = new TreeView { Name = "ScreensTree", Dock = DockStyle.Fill, HideSelection = false };
                _tree.NodeMouseDoubleClick += (_, e) =>
                {
                    if (e.Node.Tag is ScreenModel screen)
                        ShowScreen(screen);
                };
                var addButton = new Button { Name = "AddScreenButton", Text = "Добавить экран", Dock = DockStyle.Top };
                addButton.Click += (_, _) => AddScreen();
                // Starts with the stored flag, so an earlier DisableScreenManager call still
                // applies.
                _content = new Panel { Dock = DockStyle.Fill, Enabled = _isScreenManagerEnabled };
                _content.Controls.Add(_tree);
                // WinForms docks the control added last first, so the button takes the top edge
                // and the tree fills the rest.
                _content.Controls.Add(addButton);
                _panel = new NDockingPanel { Text = "Менеджер экранов", Key = "ScreensManager" };
                _mainFrameFacade.SetContent(_panel, _content);
                // The tree exists only from here on, so this fills the nodes that earlier
                // UpdateTree calls skipped.
                UpdateTree();
            }
            _mainFrameFacade.ShowDockPanelAsAutoHide(_panel, DockStyle.Left);
        }

        private void AddScreen()
        {
            // The name is made before the screen is added; with two screens in the list, the new
            // one is named "Экран 3".
            var screen = new ScreenModel { Name = GetNewScreenName() };
            _screens.Add(screen);
            UpdateTree();
            _host.SetModifiedProject();
            ShowScreen(screen);
        }

        /// <summary>
        /// The screen opens in a document tab of the main window: its lines as the display shows
        /// them, one a row. A screen whose tab is open goes to that tab.
        /// </summary>
        private void ShowScreen(ScreenModel screen)
        {
            // Tabs are matched by reference through the editor's Tag; without a dock manager, a
            // new tab always opens.
            var open = _dockManager?.DocumentManager.Documents.FirstOrDefault(document => document.Client?.Tag == screen);
            if (open != null)
            {
                _dockManager.DocumentManager.ActiveDocument = open;
                return;
            }
            var editor = new TextBox
            {
                Name = "ScreenLines",
                Tag = screen,
                Multiline = true,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 14f),
                Lines = screen.Lines.ToArray()
            };
            // Every change puts a fresh list of lines into the screen and marks the project as
            // modified.
            editor.TextChanged += (_, _) =>
            {
                screen.Lines = editor.Lines.ToList();
                _host.SetModifiedProject();
            };
            // The tab title is the screen name at the moment the tab opens.
            _host.AddContainer(editor, screen.Name);
        }

        private void UpdateTree()
        {
            if (_tree == null)
                return;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (var screen in _screens)
                _tree.Nodes.Add(new TreeNode(screen.IsHomePage ? screen.Name + " (домашний)" : screen.Name) { Tag = screen });
            _tree.EndUpdate();
        }

        private void SetScreenManagerEnabled(bool enabled)
        {
            _isScreenManagerEnabled = enabled;
            if (_content != null)
                _content.Enabled = enabled;
        }

        /// <summary>
        /// Numbers follow the list count, so a list of four screens gives "Экран 5".
        /// </summary>
        private string GetNewScreenName() => "Экран " + (_screens.Count + 1);

        /// <summary>
        /// A null description or a code page of zero or below gives Encoding.Default.
        /// </summary>
        private static Encoding GetEncoding(DeviceDescription deviceDescription)
            => deviceDescription?.CodePage > 0 ? Encoding.GetEncoding(deviceDescription.CodePage) : Encoding.Default;
    }
}
