using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Tree node listing the device interfaces, with a context menu to add the interfaces the
    /// device description names.
    /// </summary>
    internal sealed class DeviceInterfacesContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;
        private readonly InterfaceModulesProxy _interfaceModulesProxy;
        private readonly IModuleInterfaceHost _moduleInterfaceHost;
        private bool _disposed;
        private bool _isModified;

        public DeviceInterfacesContainer(InterfaceModulesProxy interfaceModulesProxy, IModuleInterfaceHost moduleInterfaceHost)
        {
            _interfaceModulesProxy = interfaceModulesProxy;
            _moduleInterfaceHost = moduleInterfaceHost;
            _treeNode = new TreeNodeEx(this, GetContextMenuCommands())
            {
                Text = Resources.InterfacesAndNetworkVariables
            };
        }

        private IEnumerable<NCommand> GetContextMenuCommands()
        {
            var commands = new List<NCommand>();
            foreach (var module in _interfaceModulesProxy.GetModuleInterfaces().Where(item => item.CanAdd))
            {
                var command = new NCommand(new NCommandProperties { Text = module.GetTypeName() });
                command.Properties.ImageInfo.Image = module.GetIcon();
                var capturedModule = module;
                command.Click += (_, _) =>
                {
                    AddInterface(capturedModule);
                    _treeNode.Expand();
                };
                commands.Add(command);
            }

            // The Add menu appears only when at least one interface can be added.
            if (commands.Count > 0)
            {
                var addCommand = new NCommand(new NCommandProperties { Text = Resources.Interface });
                addCommand.Commands.AddRange(commands.OrderBy(item => item.ToString()).ToArray());
                yield return addCommand;
            }
        }

        /// <summary>
        /// An interface with a fixed slot takes that slot; any other takes the host's next free
        /// slot, and a host without a free slot shows why.
        /// </summary>
        private void AddInterface(IInterfaceModule module)
        {
            uint slotNumber;
            if (module.HasFixedSlotNumber)
            {
                slotNumber = module.FixedSlotNumber;
            }
            else
            {
                var freeSlot = _moduleInterfaceHost.GetFreeSlotNumber();
                if (!freeSlot.IsSuccess)
                {
                    _moduleInterfaceHost.ShowMessage(freeSlot.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    return;
                }
                slotNumber = freeSlot.Value;
            }

            var container = module.CreateNodeContainer(module.CreateModel(new DeviceInfo((int)slotNumber)));
            _treeNode.Nodes.Add(container.GetTreeNode());
        }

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

        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        /// <summary>
        /// Any change of the interface nodes marks the container modified.
        /// </summary>
        public void AttachToEvents()
        {
            _treeNode.Nodes.Changed += OnNodeCollectionChanged;
        }

        private void OnNodeCollectionChanged(object sender, EventArgs e)
        {
            _isModified = true;
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _treeNode.Nodes.Changed -= OnNodeCollectionChanged;
            _treeNode.Dispose();
            _disposed = true;
        }
    }
}
