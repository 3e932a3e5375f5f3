/*
 * Provides the fixed root tree node for the device's own settings, with no commands, no content
 * pane, no model and nothing to validate. Every edit hook is therefore empty or reports success.
 * The tree node is the only thing it holds, and Dispose releases it.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Корневой узел настроек самого прибора; узлы настроек встают под него.
    /// </summary>
    internal sealed class DeviceAdjustmentContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;

        public DeviceAdjustmentContainer()
        {
            _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = "Настройки прибора" };
        }

        public bool IsModified { get; set; }

        public Control TopControl => null;

        public Control Content => null;

        public void UpdateTreeNodeText()
        {
        }

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => null;

        public void UpdateModelFromParameters(out string error)
        {
            // An empty string, not null, is returned, so callers can test the error text without a
            // null check.
            error = string.Empty;
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            _treeNode.Dispose();
        }
    }
}
