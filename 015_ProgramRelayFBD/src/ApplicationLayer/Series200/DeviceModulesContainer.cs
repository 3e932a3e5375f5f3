/*
 * Backs the extension-modules node of the project tree, whose context menu offers one add command
 * per module type the device accepts. A module is listed when the proxy returns it for the host
 * and it equals, as a string, the HardwareDev of one of the Series200 family's device modules.
 * Clicking a command places the module in the host's next free slot, adds its tree node under this
 * one, asks the dynamic input and output containers to rebuild their children and marks this
 * container as modified. The node has no model or editor of its own, and its validation always
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.ApplicationLayer.Series200 
{
    internal sealed class DeviceModulesContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;
        private readonly IDeviceModuleHost _moduleDeviceHost;
        private readonly DeviceModulesProxy _deviceModulesProxy;
        private readonly IAddOnsInstallerFacade _addOnsInstallerFacade;
        private readonly List<INodeContainer> _nodeContainers;
        private bool _disposed;
        private bool _isModified;

        public DeviceModulesContainer(DeviceModulesProxy deviceModulesProxy, AddOnsInstallerFacade factoryFacade,
            IEnumerable<INodeContainer> nodeContainers, IDeviceModuleHost moduleDeviceHost)
        {
            // _moduleDeviceHost and _addOnsInstallerFacade are assigned before the tree node is
            // built, so the menu commands can use them whether the tree node enumerates the
            // commands at once or later.
            _deviceModulesProxy = deviceModulesProxy;
            _addOnsInstallerFacade = factoryFacade;
            _nodeContainers = nodeContainers.ToList();
            _moduleDeviceHost = moduleDeviceHost;
            _treeNode = new TreeNodeEx(this, GetContextMenuCommands(_deviceModulesProxy))
            {
                Text = Resources.ExtensionModules
            };
        }

        private IEnumerable<NCommand> GetContextMenuCommands(DeviceModulesProxy deviceModulesProxy)
        {
            var commands = new List<NCommand>();

            // The cast requires the device family to be a Series200System; any other family throws
            // InvalidCastException.
            var ids = ((Series200System)_moduleDeviceHost.GetDeviceDescription().DeviceFamily).DeviceModules
                .Select(item => item.HardwareDev).ToList();

            foreach (IModule module in deviceModulesProxy.GetDeviceModules(_moduleDeviceHost).Where(
                         module => ids.Any(item => module is IEquatable<string> equatable && equatable.Equals(item))))
            {
                var command = new NCommand(new NCommandProperties { Text = module.GetTypeName() });

                command.Properties.ImageInfo.Image = module.GetIcon();
                var capturedModule = module;
                command.Click += (_, _) =>
                {
                    using (_addOnsInstallerFacade.CreateWaitCursor())
                    {
                        try
                        {
                            AddModule(_treeNode.Nodes, capturedModule);
                        }
                        catch (InvalidOperationException ex)
                        {
                            // Only InvalidOperationException is shown as a message box; any other
                            // exception leaves the handler once the wait cursor is disposed.
                            _moduleDeviceHost.ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, null,
                                null);
                        }
                    }

                    // This runs even when AddModule failed and its message was shown, so the node
                    // expands and is marked modified in either case.
                    _treeNode.Expand();
                    _isModified = true;
                };

                commands.Add(command);
            }

            // When no module matches, nothing is yielded and the node gets no add-module entry;
            // otherwise the sub-commands are sorted by each command's ToString().
            if (commands.Count > 0)
            {
                var deviceCommand = new NCommand(new NCommandProperties { Text = Resources.AddExtensionModule });
                deviceCommand.Commands.AddRange(commands.OrderBy(item => item.ToString()).ToArray());
                yield return deviceCommand;
            }
        }

        private void AddModule(NTreeNodeCollection nodes, IModule deviceModule)
        {
            uint freeSlotNumber = _moduleDeviceHost.GetFreeSlotNumber();
            // The host's free slot number becomes the DeviceInfo of the new model. The new
            // container is added only as a tree node and is not kept in _nodeContainers.
            INodeContainer module = deviceModule.CreateNodeContainer(deviceModule.CreateModel(new DeviceInfo((int)freeSlotNumber)));
            nodes.Add(module.GetTreeNode());

            // Only the first container of each dynamic type is reset; if none is present, the
            // null-conditional call skips it.
            _nodeContainers.OfType<DynamicInputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
            _nodeContainers.OfType<DynamicOutputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
        }

        #region INodeContainer Members

        public bool IsModified
        {
            get { return _isModified; }
            set { _isModified = value; }
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public IModelInfo GetModelInfo()
        {
            return null;
        }

        public ValidationResult ValidateData()
        {
            return ValidationResult.Success;
        }

        public Control TopControl => null;

        public Control Content => null;

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Repeated calls do nothing. The handler is detached before the node is disposed.
            if (_disposed)
            {
                return;
            }

            _treeNode.Nodes.Changed -= OnNodeCollectionChanged;
            _treeNode.Dispose();
            _disposed = true;
        }
        #endregion

        #region INodeContainer Members


        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        #endregion

        #region INodeContainer Members

        public void AttachToEvents()
        {
            // Until this runs, changes to the child nodes do not set IsModified. Each call adds a
            // subscription and Dispose removes only one, so a single call keeps them balanced.
            _treeNode.Nodes.Changed += OnNodeCollectionChanged;
        }

        void OnNodeCollectionChanged(object sender, EventArgs e)
        {
            _isModified = true;
        }
        #endregion

    }
}
