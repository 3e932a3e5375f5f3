/*
 * Builds a tree of NTreeNode items over the variable catalog sections of the current page, shows
 * the variable count in each node's text, and raises VariableTableUpdating when the table should
 * change. Setting CurrentPage, and any section being created or removed in the catalog, calls
 * UpdateRootView. That call rebuilds the tree from a root section, recounts and clears the
 * selection. A rename only rewrites the node texts. Changing the selection or ViewAllEnabled
 * refreshes the table. The root section has an empty UniqueId and is kept out of renaming and
 * deleting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MVP;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Дерево каталогов переменных текущей страницы менеджера переменных.
    /// </summary>
    internal sealed class VariablesCatalogPresenter : BaseViewModel, IVariablesCatalogPresenter
    {
        private readonly IVariableManager _variableManager;
        private readonly CalculateCatalogVariablesCountService _calculateCountService;
        private readonly ChangeVariableCatalogService _changeVariableCatalogService;
        private readonly IRenameCatalogSectionService _renameService;
        private IVariablesTablePage _currentPage;
        private NTreeNode _root;
        private NTreeNode _selectedCatalogNode;
        /// <summary>
        /// Starts true, so a new presenter shows the variables of every catalog until the view
        /// turns this off.
        /// </summary>
        private bool _viewAllEnabled = true;

        public VariablesCatalogPresenter(IVariableManager variableManager,
            CalculateCatalogVariablesCountService calculateCountService,
            ChangeVariableCatalogService changeVariableCatalogService,
            IRenameCatalogSectionService renameService)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _calculateCountService = calculateCountService ?? throw new ArgumentNullException(nameof(calculateCountService));
            _changeVariableCatalogService = changeVariableCatalogService ?? throw new ArgumentNullException(nameof(changeVariableCatalogService));
            _renameService = renameService ?? throw new ArgumentNullException(nameof(renameService));

            // The catalog holds these handlers, so it keeps a reference to this presenter for as
            // long as the catalog lives.
            VariablesCatalog.SectionCreated += _ => UpdateRootView();
            VariablesCatalog.SectionRemoved += _ => UpdateRootView();
            // A rename leaves the tree's shape unchanged, so only the node texts are rewritten;
            // they are built from section.Name, which picks up the new name.
            VariablesCatalog.SectionRenamed += UpdateCatalogVariablesCount;
        }

        public IVariablesCatalog VariablesCatalog => _variableManager.Catalog;

        /// <summary>
        /// Устройство, к которому относятся каталоги страницы; null для переменных проекта.
        /// </summary>
        public Guid? CurrentDeviceId { get; set; }

        public IVariablesTablePage CurrentPage
        {
            get => _currentPage;
            set
            {
                // Comparison is by reference. Assigning the same page again neither raises the
                // event nor rebuilds the tree; a different page object with equal content does
                // both.
                if (ReferenceEquals(_currentPage, value))
                    return;

                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
                UpdateRootView();
            }
        }

        public NTreeNode Root => _root;

        public NTreeNode SelectedCatalogNode
        {
            get => _selectedCatalogNode;
            set
            {
                // Reference check as for CurrentPage. CanRenameCatalog depends on the selected
                // node, so its change is announced as well.
                if (ReferenceEquals(_selectedCatalogNode, value))
                    return;

                _selectedCatalogNode = value;
                OnPropertyChanged(nameof(SelectedCatalogNode));
                OnPropertyChanged(nameof(CanRenameCatalog));
                UpdateVariableTable();
            }
        }

        /// <summary>
        /// Корень дерева не переименовывается.
        /// </summary>
        public bool CanRenameCatalog => SelectedSection != null;

        /// <summary>
        /// Показывать переменные всех каталогов, а не только выбранного.
        /// </summary>
        public bool ViewAllEnabled
        {
            get => _viewAllEnabled;
            set
            {
                if (_viewAllEnabled == value)
                    return;

                _viewAllEnabled = value;
                OnPropertyChanged(nameof(ViewAllEnabled));
                UpdateVariableTable();
            }
        }

        /// <summary>
        /// Raised when the table should show the variables of another section.
        /// </summary>
        public event EventHandler VariableTableUpdating;

        public void RenameSelectedSection(string newName)
        {
            var section = SelectedSection;
            // Nothing happens when nothing or only the root is selected, or when the name is null,
            // empty or whitespace.
            if (section == null || string.IsNullOrWhiteSpace(newName))
                return;

            _renameService.Rename(section, newName);
        }

        public void ShowContextMenu(NTreeNode node)
        {
            // Assigning through the setter makes the table follow the right-clicked node before
            // the menu opens.
            SelectedCatalogNode = node;
            var section = SelectedSection;
            using (var menu = new NContextMenu())
            {
                // The commands read the node through a closure over the clicked node, not through
                // the later selection. The add command receives whether node.Depth is below 3:
                // true for depth 2, false for depth 3.
                menu.Commands.Add(ManagerVariablesCommandFactory.GetAddVariableCatalogSectionCommand(() => node, this, true,
                    node.Depth < 3));
                menu.Commands.Add(ManagerVariablesCommandFactory.GetDuplicateVariableCatalogSectionCommand(() => node, this));
                // SelectedSection is null for the root, so deleting is passed as not allowed
                // there.
                menu.Commands.Add(ManagerVariablesCommandFactory.GetDeleteVariableCatalogSectionCommand(() => node, this, true,
                    CanCatalogSectionBeDeleted(section)));
                menu.Show(Cursor.Position);
            }
        }

        public void ChangeCatalogSectionIndex(VariableCatalogSection source, int ix1, int ix2)
        {
            VariablesCatalog.ChangeSectionIndex(source, ix1, ix2);
            // The catalog's new order is shown by rebuilding the tree, which also restores the
            // selection.
            RestoreBindingSourceItemsOrder();
        }

        public void ChangeVariableLinkSection(VariableCatalogSection section, Guid variableUniqueId)
        {
            _changeVariableCatalogService.ChangeSection(section, variableUniqueId, this);
        }

        /// <summary>
        /// Корень дерева не удаляется.
        /// </summary>
        public bool CanCatalogSectionBeDeleted(VariableCatalogSection section) =>
            section != null && section.UniqueId != Guid.Empty;

        /// <summary>
        /// Rebuilds the tree in the catalog's order and keeps the selection on the same section.
        /// </summary>
        public void RestoreBindingSourceItemsOrder()
        {
            // The id is taken before the rebuild, because UpdateRootView replaces every node and
            // clears the selection. If nothing or only the root was selected, the id is null and
            // the selection stays cleared. Otherwise the section is found by id among the new
            // nodes, and the root is used when it is gone. Assigning through the setter also
            // refreshes the table.
            var selectedId = SelectedSection?.UniqueId;
            UpdateRootView();
            if (selectedId != null)
            {
                SelectedCatalogNode = FindNode(_root, selectedId.Value) ?? _root;
            }
        }

        public void UpdateRootView()
        {
            if (_currentPage == null)
            {
                _root = null;
            }
            else
            {
                // AddChildren and SelectedSection treat an empty UniqueId as the root, which this
                // section is expected to have.
                var rootSection = VariableCatalogSection.GetRoot(_currentPage.Title, _currentPage.VariableMetaType, CurrentDeviceId);
                _root = CreateNode(rootSection);
                AddChildren(_root, rootSection);
                UpdateCatalogVariablesCount(null);
            }

            // The field is set directly rather than through the setter, so the rebuild raises no
            // VariableTableUpdating.
            _selectedCatalogNode = null;
            OnPropertyChanged(nameof(Root));
            OnPropertyChanged(nameof(SelectedCatalogNode));
            OnPropertyChanged(nameof(CanRenameCatalog));
        }

        /// <summary>
        /// The catalog argument is not used. All counts come from one CalculateWithNested call over
        /// the root section with this page's variable ids. A node whose section is missing from the
        /// result shows only its name: "Inputs (5)" versus "Inputs".
        /// </summary>
        public void UpdateCatalogVariablesCount(VariableCatalogSection catalog)
        {
            if (_root == null)
                return;

            // Tag holds the section that CreateNode stored, and it supplies the meta type and
            // device for the count.
            var rootSection = (VariableCatalogSection)_root.Tag;
            var response = _calculateCountService.CalculateWithNested(new CalculateVariablesInCatalogRequest(rootSection,
                GetPageVariableIds(), rootSection.VariableMetaType, rootSection.DeviceId));
            foreach (var node in GetAllNodes(_root))
            {
                var section = (VariableCatalogSection)node.Tag;
                node.Text = response.VariablesCount.TryGetValue(section, out var count)
                    ? $"{section.Name} ({count})"
                    : section.Name;
            }
        }

        public void UpdateVariableTable() => VariableTableUpdating?.Invoke(this, EventArgs.Empty);

        private VariableCatalogSection SelectedSection
        {
            get
            {
                // A null selection or the root section gives null, which makes both
                // CanRenameCatalog and deleting false.
                var section = _selectedCatalogNode?.GetDataBoundItem<VariableCatalogSection>();
                return section == null || section.UniqueId == Guid.Empty ? null : section;
            }
        }

        /// <summary>
        /// With no page, an empty id list is sent instead of null.
        /// </summary>
        private IReadOnlyList<Guid> GetPageVariableIds() =>
            _currentPage?.PageVariables.Select(item => item.UniqueId).ToList() ?? new List<Guid>();

        private void AddChildren(NTreeNode node, VariableCatalogSection section)
        {
            // The root is no parent in the catalog, so its children are the parentless sections
            // with the same meta type and device. Deeper levels come from GetChildren. The
            // recursion follows the catalog's nesting and sets no depth limit of its own.
            var children = section.UniqueId == Guid.Empty
                ? VariablesCatalog.GetSections(item => item.Parent == null
                                                       && item.VariableMetaType == section.VariableMetaType
                                                       && item.DeviceId == section.DeviceId)
                : VariablesCatalog.GetChildren(section);
            foreach (var child in children)
            {
                var childNode = CreateNode(child);
                node.Nodes.Add(childNode);
                AddChildren(childNode, child);
            }
        }

        private static NTreeNode CreateNode(VariableCatalogSection section) => new NTreeNode
        {
            Text = section.Name,
            Image = Resources.Open_16,
            Tag = section
        };

        /// <summary>
        /// Pre-order traversal: a node, then each child's whole subtree, for example root, A, A1,
        /// B.
        /// </summary>
        private static IEnumerable<NTreeNode> GetAllNodes(NTreeNode node) =>
            new[] { node }.Concat(node.Nodes.Cast<NTreeNode>().SelectMany(GetAllNodes));

        /// <summary>
        /// Returns the first node in that order whose section has the id; null when root is null or
        /// nothing matches.
        /// </summary>
        private static NTreeNode FindNode(NTreeNode root, Guid sectionId) =>
            root == null ? null : GetAllNodes(root).FirstOrDefault(item => ((VariableCatalogSection)item.Tag).UniqueId == sectionId);
    }
}
