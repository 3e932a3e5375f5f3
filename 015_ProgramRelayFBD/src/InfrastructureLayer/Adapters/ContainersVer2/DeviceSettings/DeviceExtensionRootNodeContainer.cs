/*
 * Represents the extension-modules root in the device settings tree. It is a node container with
 * no model, no controls and no validation of its own. Its tree node carries context commands built
 * by a factory for that node.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    internal sealed partial class DeviceExtensionRootNodeContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;

        public DeviceExtensionRootNodeContainer(IDeviceExtensionRootNodeContextCommandFactory extensionModulesContextCommandFactory)
        {
            // The node starts with an empty command list and refers back to this container.
            // Commands are added only after it exists, because the factory receives the node
            // itself.
            _treeNode = new TreeNodeEx(this, new List<NCommand>())
            {
                Text = Properties.Resources.ExtensionModules
            };

            _treeNode.ContextCommands.AddRange(extensionModulesContextCommandFactory.CreateDeviceModuleContextCommands(_treeNode));
        }

        public Control? TopControl => null;
        
        public Control? Content => null;
        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public IModelInfo GetModelInfo()
        {
            // No model stands behind this root, so null is returned.
            return null;
        }

        /// <summary>
        /// The text of this node does not change.
        /// </summary>
        public void UpdateTreeNodeText()
        {
        }

        /// <summary>
        /// This root node has no model, so there is nothing to take from the device.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        public ValidationResult ValidateData()
        {
            // Always succeeds, because this node holds no data to check.
            return ValidationResult.Success;
        }

        public void Dispose()
        {
        }
    }
}
