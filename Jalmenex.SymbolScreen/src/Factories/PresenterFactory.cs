/*
 * Builds the settings-tree node for a symbol screen: a node titled "Экран" whose content is a
 * property grid showing the model itself. Grid edits go straight into the model's properties and
 * mark it modified, so the container has nothing to copy back.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.SymbolScreen.Models;

namespace Jalmenex.SymbolScreen.Factories
{
    /// <summary>
    /// Makes the node of the symbol screen in the device settings tree: its settings in a property
    /// grid.
    /// </summary>
    public sealed class PresenterFactory : INodeContainerFactory
    {
        /// <summary>
        /// Any model other than a SymbolScreenModel, null included, throws ArgumentException.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
            new SymbolScreenNodeContainer(model as SymbolScreenModel ?? throw new ArgumentException(nameof(model)), host);

        private sealed class SymbolScreenNodeContainer : INodeContainer
        {
            private readonly SymbolScreenModel _model;
            private readonly TreeNodeEx _root;
            private readonly PropertyGrid _content;

            public SymbolScreenNodeContainer(SymbolScreenModel model, IModuleHost host)
            {
                _model = model;
                _root = new TreeNodeEx(this, new NCommand[0]) { Text = "Экран" };
                // Context commands are asked from the host once, at construction; with no host the
                // node has none.
                _root.ContextCommands.AddRange(host?.GetContextCommands(_root) ?? new NCommand[0]);
                _content = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = model };
                _content.PropertyValueChanged += (sender, args) => _model.IsModified = true;
            }

            public Control TopControl => null;

            public Control Content => _content;

            public void UpdateTreeNodeText()
            {
            }

            public NTreeNode GetTreeNode() => _root;

            public IModelInfo GetModelInfo() => _model;

            public void UpdateModelFromParameters(out string error)
            {
                error = string.Empty;
                // The grid has already written every edit into the model, so this only redraws it
                // and never reports an error.
                _content.Refresh();
            }

            public ValidationResult ValidateData() => ValidationResult.Success;

            public void Dispose()
            {
                // Disposes the grid and node it created; the model is left alone.
                _content.Dispose();
                _root.Dispose();
            }
        }
    }
}
