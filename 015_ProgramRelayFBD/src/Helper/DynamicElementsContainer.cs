/*
 * Builds a settings-tree node that lists the module inputs or outputs placed in the project
 * schema, with one child per element. Each child shows a property grid bound to that element's
 * properties. A subclass decides which elements are listed by picking them from the document's
 * active layer. ResetChildTreeNodes throws away the old children and builds new ones from the
 * current schema. It runs in the constructor and can be called again after the schema changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Узел входов или выходов модулей, которые стоят в схеме проекта: под ним по узлу на элемент,
    /// с настройками элемента.
    /// </summary>
    internal abstract class DynamicElementsContainer : INodeContainer
    {
        private readonly DrawingDocument _projectDocument;
        private readonly TreeNodeEx _treeNode;

        protected DynamicElementsContainer(DrawingDocument projectDocument, IModuleHost host, string text)
        {
            _projectDocument = projectDocument;
            _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = text };
            // Children are built at construction, so a new container already matches the schema.
            ResetChildTreeNodes();
        }

        /// <summary>
        /// Элементы схемы по номерам: (номер, заголовок, настройки).
        /// </summary>
        protected abstract IEnumerable<(int Index, string Title, IDynamicElementProperties Properties)> GetElements(DrawingDocument document);

        /// <summary>
        /// Строит узлы заново по элементам, которые сейчас в схеме.
        /// </summary>
        public void ResetChildTreeNodes()
        {
            // Each old child node is disposed before the collection is cleared, so a rebuild
            // leaves none of them alive. The list is copied first because disposing while
            // enumerating the live collection is avoided.
            foreach (var node in _treeNode.Nodes.OfType<NTreeNode>().ToList())
                node.Dispose();
            _treeNode.Nodes.Clear();
            // Without a project document the node is left with no children.
            if (_projectDocument == null)
                return;
            // Children follow element index and not layer order. For example, elements with
            // indices 3, 1 and 2 give nodes in the order 1, 2, 3.
            foreach (var element in GetElements(_projectDocument).OrderBy(item => item.Index))
                _treeNode.Nodes.Add(new ElementContainer(element.Title, element.Properties).GetTreeNode());
        }

        public Control TopControl => null;

        public Control Content => null;

        public void UpdateTreeNodeText()
        {
        }

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => null;

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            _treeNode.Dispose();
        }

        private sealed class ElementContainer : INodeContainer
        {
            private readonly TreeNodeEx _treeNode;
            private readonly PropertyGrid _content;

            public ElementContainer(string title, IDynamicElementProperties properties)
            {
                _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = title };
                // The grid edits the element's properties object directly, so changes need no
                // separate apply step. The toolbar is hidden.
                _content = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = properties };
            }

            public Control TopControl => null;

            public Control Content => _content;

            public void UpdateTreeNodeText()
            {
            }

            public NTreeNode GetTreeNode() => _treeNode;

            public IModelInfo GetModelInfo() => null;

            public void UpdateModelFromParameters(out string error)
            {
                error = string.Empty;
                // No validation happens here; Refresh only redraws the grid with current values,
                // so the error stays empty.
                _content.Refresh();
            }

            public ValidationResult ValidateData() => ValidationResult.Success;

            public void Dispose()
            {
                // The grid is disposed together with the node because this container creates and
                // owns both.
                _content.Dispose();
                _treeNode.Dispose();
            }
        }
    }

    internal sealed class DynamicInputsContainer : DynamicElementsContainer
    {
        public DynamicInputsContainer(DrawingDocument projectDocument, IEnumerable<IModelInfo> deviceAdjustmentOptions, IModuleHost host)
            : base(projectDocument, host, Resources.Inputs)
        {
        }

        protected override IEnumerable<(int Index, string Title, IDynamicElementProperties Properties)> GetElements(DrawingDocument document)
        {
            // Only nodes on the active layer are listed; input elements on any other layer do not
            // appear.
            return document.ActiveLayer.Nodes.OfType<BaseInputDynamicElement>().Select(item => (item.Index, item.Title, item.Properties));
        }
    }

    internal sealed class DynamicOutputsContainer : DynamicElementsContainer
    {
        public DynamicOutputsContainer(DrawingDocument projectDocument, IModuleHost host)
            : base(projectDocument, host, Resources.Outputs)
        {
        }

        protected override IEnumerable<(int Index, string Title, IDynamicElementProperties Properties)> GetElements(DrawingDocument document)
        {
            return document.ActiveLayer.Nodes.OfType<BaseOutputDynamicElement>().Select(item => (item.Index, item.Title, item.Properties));
        }
    }
}
