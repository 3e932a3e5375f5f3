/*
 * Root tree node for the extension modules list. It builds a TreeNodeEx owned by itself, titles it
 * from the resources and fills its context menu from the command factory. It has no model, top
 * control or content, so those members return null.
 */
using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    internal sealed class DeviceExtensionRootNodeContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;


        public DeviceExtensionRootNodeContainer(DeviceExtensionRootNodeContextCommandFactory extensionModulesContextCommandFactory)
        {
            _treeNode = new TreeNodeEx(this, new List<NCommand>())
            {
                Text = Resources.ExtensionModules
            };

            // The commands are created after the node exists because the factory receives the node
            // they act on.
            _treeNode.ContextCommands.AddRange(extensionModulesContextCommandFactory.
                CreateDeviceModuleContextCommands(_treeNode));
        }

        public System.Windows.Forms.Control TopControl
        {
            get { return null; }
        }

        public System.Windows.Forms.Control Content
        {
            get { return null; }
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public IModelInfo GetModelInfo()
        {
            return null;
        }

        public void UpdateTreeNodeText()
        {
            throw new NotImplementedException();
        }

        public void UpdateModelFromParameters(out string error)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The root has nothing to validate, so this method and Dispose do nothing.
        /// </summary>
        public void ValidateData()
        {

        }

        public void Dispose()
        {
        }
    }
}
