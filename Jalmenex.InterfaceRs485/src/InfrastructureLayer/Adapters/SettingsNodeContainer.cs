/*
 * Edits a model's settings in a property grid and shows them as a tree node whose text comes from
 * a function the caller passes in. Each edit in the grid marks the model as modified and refreshes
 * the node text. Validation always succeeds, and there are no device parameters to read back.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Node of the device settings tree that edits the settings of a model in a property grid.
    /// </summary>
    internal sealed class SettingsNodeContainer : INodeContainer
    {
        private readonly IModelInfo _model;
        private readonly Func<string> _getNodeText;
        private readonly TreeNodeEx _root;
        private readonly PropertyGrid _content;
        private bool _disposed;

        public SettingsNodeContainer(IModelInfo model, IModuleHost host, Func<string> getNodeText)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            // The text function is not checked for null, yet it is called at the end of the
            // constructor and after each edit.
            _getNodeText = getNodeText;
            _root = new TreeNodeEx(this, new NCommand[0]);
            // With a null host, the node gets no context commands; otherwise it gets the host's
            // commands for this node.
            _root.ContextCommands.AddRange(host?.GetContextCommands(_root) ?? new NCommand[0]);
            _content = new PropertyGrid
            {
                Dock = DockStyle.Fill,
                ToolbarVisible = false,
                SelectedObject = model
            };
            // The grid writes into the model directly, so the handler only has to flag the change
            // and refresh the label, which may depend on an edited value.
            _content.PropertyValueChanged += (sender, args) =>
            {
                _model.IsModified = true;
                UpdateTreeNodeText();
            };
            UpdateTreeNodeText();
        }

        public Control TopControl => null;

        public Control Content => _content;

        public void UpdateTreeNodeText()
        {
            _root.Text = _getNodeText();
        }

        public NTreeNode GetTreeNode() => _root;

        public IModelInfo GetModelInfo() => _model;

        /// <summary>
        /// The settings have no device parameters; the grid shows the model as it is now.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
            _content.Refresh();
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            // A second call does nothing, so the grid and the node are disposed only once.
            if (_disposed)
                return;

            _content.Dispose();
            _root.Dispose();
            _disposed = true;
        }
    }
}
