/*
 * Shows a DeviceModuleModel as a tree node and a docked label; the module has no editable
 * parameters. The node text and the label are refreshed when the container is built and in
 * UpdateModelFromParameters. Neither refresh reports an error, and validation always succeeds.
 * Dispose releases the label and the node once.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceModules.Models;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.DeviceModules
{
    /// <summary>
    /// Узел модуля расширения в дереве настроек прибора: имя модуля и номер его слота.
    /// </summary>
    internal sealed class DeviceModuleNodeContainer : INodeContainer
    {
        private readonly DeviceModuleModel _model;
        private readonly TreeNodeEx _root;
        private readonly Label _content;
        private bool _disposed;

        public DeviceModuleNodeContainer(DeviceModuleModel model, IModuleHost host)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _root = new TreeNodeEx(this, new NCommand[0]);
            // The node is made with no commands first, because the host needs the node to give its
            // commands. With a null host, no commands are added.
            _root.ContextCommands.AddRange(host?.GetContextCommands(_root) ?? new NCommand[0]);
            _content = new Label { Dock = DockStyle.Fill };
            UpdateTreeNodeText();
        }

        public Control TopControl => null;

        public Control Content => _content;

        public void UpdateTreeNodeText()
        {
            // Uses the model's ToString, so a module in slot 2 shows as "Name (3)".
            _root.Text = _model.ToString();
            // Three lines: the name, the hardware name and the status variable's name. The last
            // line is empty when no variable is set.
            _content.Text = $"{_model.Name}{Environment.NewLine}{_model.HardwareDev}{Environment.NewLine}{_model.StatusVariable?.NameVariable}";
        }

        public NTreeNode GetTreeNode() => _root;

        public IModelInfo GetModelInfo() => _model;

        public void UpdateModelFromParameters(out string error)
        {
            // Always an empty string; this call only redraws the text.
            error = string.Empty;
            UpdateTreeNodeText();
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            // Guards against disposing the label and the node twice.
            if (_disposed)
                return;

            _content.Dispose();
            _root.Dispose();
            _disposed = true;
        }
    }
}
