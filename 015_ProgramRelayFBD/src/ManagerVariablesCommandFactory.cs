/*
 * Builds Nevron NCommand objects for the variable tables and the variable catalog tree. Each
 * factory method sets the label, tooltip flags, an optional shortcut and an image, then attaches a
 * Click handler. Most handlers just call a caller-supplied delegate; others act directly on a
 * DataGridView, an NTreeViewEx or a VariablesCatalogPresenter. Catalog duplication copies a
 * section subtree breadth-first together with its variables, then matches tree expansion and
 * selection; catalog deletion removes sections from the leaves upward. Two static services are
 * shared by all commands built here: the delete service and the indexed-name generator used for
 * new section names.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Класс фабрики по создаию общих действий для вкладок меню "Перемернные" и "Библиотека переменных".
	/// </summary>
	internal sealed class ManagerVariablesCommandFactory
	{
		/// <summary>
		/// Получить команду отображения списка используемых данной переменной.
		/// </summary>
		internal static NCommand GetVariableReferencesCommand(IVariableDescriptor variableDescriptor, IWin32Window owner, IVariableReferenceService variableReferenceService, bool allowEdit = false)
		{
			// No shortcut is set. The click handler captures allowEdit, so the choice between Edit
			// and Show is fixed when the command is built, not when it is clicked.
			var showCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.ShowVariableRefs,
			});
			showCommand.Properties.ImageInfo.Image = Resources.Reference_16;

			showCommand.Click += (_, _) =>
			{
				if (allowEdit)
				{
					variableReferenceService.Edit(variableDescriptor, Resources.VariableRefsListText, owner);
				}
				else
				{
					variableReferenceService.Show(variableDescriptor, Resources.VariableRefsListText, owner);
				}
			};

			return showCommand;
		}

		/// <summary>
		/// Получить команду удаления переменной.
		/// </summary>
		internal static NCommand GetDeleteCommand(
			DrawingDocument document, IVariablesTablePage page,
			ApplicationLayer.VariablesTable.BaseVariablesController variablesController, IVariableReferenceService variableReferenceService)
		{
			// Bound to the Delete key with no modifier keys.
			var deleteCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.String637,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipText = Resources.String637,
				Shortcut = new NShortcut(Keys.Delete, Keys.None),
			});
			deleteCommand.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.Delete_16;

			// The remote-variable handler is created once, from the document's
			// ManagerInfoVariables, when the command is built; every click reuses that same
			// instance.
			var masterRemoteVariableRemovedEventHandler = new ApplicationLayer.ContainersVer2.Master.RemoteVariableModelRemovedEventHandler(document.ManagerInfoVariables);
			deleteCommand.Click += (_, _) =>
			{
				// All deletion work, including the reference checks done through the reference
				// service, is passed to the shared DeleteVariablesService.
				DeleteVariablesService.DeleteVariable(document, page, variablesController,
					variableReferenceService, masterRemoteVariableRemovedEventHandler);
			};

			return deleteCommand;
		}

		/// <summary>
		/// Получить команду добавления переменной.
		/// </summary>
		internal static NCommand GetAddCommand(Action add, DataGridView dataGrid)
		{
			// Bound to Ctrl+Shift+N.
			var addCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.CreateVariable,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = Resources.CreateNewVariable,
				Shortcut = new NShortcut(Keys.N, Keys.Control | Keys.Shift),
			});
			addCommand.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.AddVar_16;

			addCommand.Click += (_, _) =>
			{
				// If a grid cell is still in edit mode, the edit is ended and committed and
				// pending window messages are processed before add runs. This way add sees the
				// grid's committed values rather than a cell that is still being edited.
				if (dataGrid.IsCurrentCellInEditMode == true)
				{
					dataGrid.EndEdit();
					dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
					Application.DoEvents();
				}
				add();
			};

			return addCommand;
		}

		/// <summary>
		/// Получить команду дублирования переменной.
		/// </summary>
		internal static NCommand GetDuplicateCommand(Action duplicate)
		{
			// Bound to Ctrl+D; the click only forwards to the caller's duplicate action.
			var duplicateCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.DuplicateVariable,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = Resources.DuplicateVariable,
				Shortcut = new NShortcut(Keys.D, Keys.Control),
			});
			duplicateCommand.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.Clone_16;

			duplicateCommand.Click += (_, _) => duplicate();

			return duplicateCommand;
		}

		/// <summary>
		/// The caller's text is used for both the label and the tooltip, so one factory can serve
		/// several save targets. TooltipShortcut is on, but no shortcut is set.
		/// </summary>
		internal static NCommand GetSaveToFileCommand(Action saveVariablesToFile, string commandText)
		{
			var toFileCommand = new NCommand(new NCommandProperties
			{
				Text = commandText,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = commandText,
			});
			toFileCommand.Properties.ImageInfo.Image = Resources.ExportFromLibrary_16;

			toFileCommand.Click += (_, _) => saveVariablesToFile();

			return toFileCommand;
		}

		/// <summary>
		/// loadFinished runs only when loadVariablesFromFile returns true; when it returns false,
		/// the follow-up step is skipped.
		/// </summary>
		internal static NCommand GetLoadFromFileCommand(Func<bool> loadVariablesFromFile, Action loadFinished, string commandText)
		{
			var fromFileCommand = new NCommand(new NCommandProperties
			{
				Text = commandText,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = commandText,
			});
			fromFileCommand.Properties.ImageInfo.Image = Resources.LoadToLibrary_16;

			fromFileCommand.Click += (_, _) =>
			{
				if (loadVariablesFromFile())
				{
					loadFinished();
				}
			};

			return fromFileCommand;
		}

		/// <summary>
		/// Only forwards to the caller's action; the class itself keeps no array state.
		/// </summary>
		internal static NCommand GetExpandArraysCommand(Action expandArraysAction)
		{
			var expandArraysCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.ExpandAllArays,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = Resources.ExpandAllArays,
			});

			expandArraysCommand.Properties.ImageInfo.Image = Resources.VariableCatalog_Expand_16;

			expandArraysCommand.Click += (_, _) => expandArraysAction();

			return expandArraysCommand;
		}

		/// <summary>
		/// Mirror of the expand command: it forwards to the caller's collapse action.
		/// </summary>
		internal static NCommand GetCollapseArraysCommand(Action collapseArraysAction)
		{
			var collapseArraysCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.CollapseAllArays,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = Resources.CollapseAllArays,
			});

			collapseArraysCommand.Properties.ImageInfo.Image = Resources.VariableCatalog_Collapse_16;

			collapseArraysCommand.Click += (_, _) => collapseArraysAction();

			return collapseArraysCommand;
		}

		/// <summary>
		/// The closed-eye image and the text are fixed at creation; the command holds no view-mode
		/// state of its own.
		/// </summary>
		internal static NCommand GetVariableCatalogViewAllModeCommand(Action enableViewAllAction)
		{
			var enableViewModeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalog_ViewModeOn,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipText = Resources.VariableCatalog_ViewModeToolTip,
			});
			enableViewModeCommand.Properties.ImageInfo.Image = Resources.VariableCatalog_Eye_Close_16;

			enableViewModeCommand.Click += (_, _) => enableViewAllAction();

			return enableViewModeCommand;
		}

		internal static NCommand GetVariableCatalogTreeExpandCommand(NTreeViewEx catalogTree)
		{
			var expandNodeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalog_Expand,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipText = Resources.VariableCatalog_ExpandCatalogs,
			});
			expandNodeCommand.Properties.ImageInfo.Image = Resources.VariableCatalog_Expand_16;

			expandNodeCommand.Click += (_, _) =>
			{
				// Only the first selected node is used, and ExpandAll opens its whole subtree.
				// With no selection, the click does nothing.
				var selectedNode = catalogTree.SelectedNodes.FirstOrDefault();
				if (selectedNode == null)
				{
					return;
				}

				selectedNode.ExpandAll();
			};

			return expandNodeCommand;
		}

		internal static NCommand GetVariableCatalogTreeCollapseCommand(NTreeViewEx catalogTree)
		{
			var collapseNodeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalog_Collapse,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipText = Resources.VariableCatalog_CollapseCatalogs,
			});
			collapseNodeCommand.Properties.ImageInfo.Image = Resources.VariableCatalog_Collapse_16;

			collapseNodeCommand.Click += (_, _) =>
			{
				var selectedNode = catalogTree.SelectedNodes.FirstOrDefault();
				if (selectedNode == null)
				{
					return;
				}

				selectedNode.CollapseAll();

				// After the full collapse, the tree's first top-level node is opened one level
				// again if it was the target, so collapsing the root still leaves its direct
				// children visible.
				if (selectedNode == catalogTree.Nodes[0])
				{
					selectedNode.Expand();
				}
			};

			return collapseNodeCommand;
		}

		internal static NCommand GetAddVariableCatalogSectionCommand(Func<NTreeNode> getSelectedNode,
			VariablesCatalogPresenter catalogPresenter, bool isContextMenuCommand, bool isEnabled)
		{
			// For context menus, the tooltip heading and image are turned off and the icon
			// changes. isEnabled is applied only once, at creation.
			var addNodeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalogSectionCreate,
				TooltipHeading = !isContextMenuCommand,
				TooltipImage = !isContextMenuCommand,
				TooltipText = Resources.VariableCatalog_AddCatalog,
			});

			addNodeCommand.Properties.ImageInfo.Image = isContextMenuCommand
				? Resources.Open_16
				: Resources.AddFolder16;

			addNodeCommand.Click += (_, _) =>
			{
				var selectedNode = getSelectedNode();
				if (selectedNode == null)
				{
					return;
				}

				// The new section is created under the section held in the selected node's Tag; if
				// Tag is not a VariableCatalogSection, null is passed as the parent. TryCreate's
				// success flag and output are ignored.
				catalogPresenter.VariablesCatalog.TryCreate(GetNewSectionName(selectedNode), catalogPresenter.CurrentPage.VariableMetaType,
					catalogPresenter.CurrentDeviceId, selectedNode.Tag as VariableCatalogSection, out _);
			};
			addNodeCommand.Enabled = isEnabled;

			return addNodeCommand;
		}

		/// <summary>
		/// Depth 0 nodes use the section base name and deeper nodes the subsection base name. The
		/// names of the node's children, with null where a child's Tag is not a section, are passed
		/// with that base name to IndexedNameService.Get, which builds the result.
		/// </summary>
		private static string GetNewSectionName(NTreeNode treeNode)
		{
			var newNodeName = treeNode.Depth == 0 ? Resources.VariableCatalogSectionName : Resources.VariableCatalogSubSectionName;
			var existingNodesNames = treeNode.Nodes
				.Cast<NTreeNode>().Select(n => n.Tag as VariableCatalogSection)
				.Select(s => s?.Name);

			return IndexedNameService.Get(existingNodesNames.ToList(), newNodeName);
		}

		internal static NCommand GetDuplicateVariableCatalogSectionCommand(Func<NTreeNode> getSelectedNode,
			VariablesCatalogPresenter catalogPresenter)
		{
			var duplicateNodeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalog_Duplicate,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipText = Resources.VariableCatalog_DuplicateCatalog,
			});

			duplicateNodeCommand.Properties.ImageInfo.Image = Resources.DuplicateFolder16;

			duplicateNodeCommand.Click += (_, _) =>
			{
				var selectedNode = getSelectedNode();
				if (selectedNode == null)
				{
					return;
				}

				DuplicateCatalogs(selectedNode);
			};

			return duplicateNodeCommand;

			// itemsToVisit and duplicatedItems are parallel queues, so each dequeued source is
			// paired with the copy that becomes its new parent. The first pair is (selected
			// section, its original parent), so the top copy becomes a sibling of the original.
			// Example: duplicating A with child B first creates A′ under A's parent and queues (B,
			// A′); the next pass creates B′ under A′.
			void DuplicateCatalogs(NTreeNode selectedNode)
			{
				var catalogSection = selectedNode.GetDataBoundItem<VariableCatalogSection>();

				var parent = catalogSection.Parent;

				var itemsToVisit = new Queue<VariableCatalogSection>();
				itemsToVisit.Enqueue(catalogSection);

				var duplicatedItems = new Queue<VariableCatalogSection>();
				duplicatedItems.Enqueue(parent);

				var visitedCatalogs = new List<(VariableCatalogSection source, VariableCatalogSection duplicate)>();

				while (itemsToVisit.Count > 0)
				{
					var sourceSection = itemsToVisit.Dequeue();
					parent = duplicatedItems.Dequeue();

					// Only the top section gets a new indexed name. Its descendants keep their
					// names because they sit under a new parent.
					var newSection = GetDuplicateSectionName(sourceSection);
					catalogPresenter.VariablesCatalog.TryCreate(newSection, catalogPresenter.CurrentPage.VariableMetaType,
						catalogPresenter.CurrentDeviceId, parent, out VariableCatalogSection duplicate);

					// Pairs are recorded in creation order; the first entry is always the top
					// copy, which is selected later.
					visitedCatalogs.Add((sourceSection, duplicate));

					DuplicateVariables(sourceSection, duplicate);

					foreach (var child in catalogPresenter.VariablesCatalog.GetChildren(sourceSection))
					{
						itemsToVisit.Enqueue(child);
						duplicatedItems.Enqueue(duplicate);
					}
				}

				catalogPresenter.RestoreBindingSourceItemsOrder();

				// Tree nodes are collected after the binding order is restored. The First lookups
				// below throw if any source or copy has no node in this list.
				var treeNodes = GetAllTreeNodes(selectedNode);
				ExpandOrCollapseNodesAfterDuplication();

				// The top copy's node is selected both in the tree and in the presenter, so the
				// two stay in step.
				var firstDuplicatedSection = visitedCatalogs.First().duplicate;
				var duplicatedNode = treeNodes.First(item => item.GetDataBoundItem<VariableCatalogSection>().Equals(firstDuplicatedSection));
				duplicatedNode.Selected = true;
				catalogPresenter.SelectedCatalogNode = duplicatedNode;

				string GetDuplicateSectionName(VariableCatalogSection section)
				{
					if (section != catalogSection)
					{
						return section.Name;
					}

					// For a top-level node, parentNode is null, and so is existingNodesNames.
					var parentNode = selectedNode.Parent as NTreeNode;
					var existingNodesNames = parentNode?.Nodes
						.Cast<NTreeNode>().Select(n => n.Tag as VariableCatalogSection)
						.Select(s => s?.Name).ToList();

					return IndexedNameService.Get(existingNodesNames, catalogSection.Name);
				}

				void DuplicateVariables(VariableCatalogSection sourceSection, VariableCatalogSection duplicate)
				{
					// Each variable is copied once, and each copy is linked to the duplicated
					// section. A failed copy is skipped without notice.
					foreach (var variableId in sourceSection.VariableIds)
					{
						if (catalogPresenter.CurrentPage.TryCopyVariable(variableId, out var copyId))
						{
							catalogPresenter.VariablesCatalog.VariableCreateLink(duplicate, copyId);
						}
					}
				}

				// This step only collapses nodes. A copy whose source node is collapsed is
				// collapsed; a copy of an expanded source is left as it is.
				void ExpandOrCollapseNodesAfterDuplication()
				{
					foreach ((VariableCatalogSection source, VariableCatalogSection duplicate) in visitedCatalogs)
					{
						var sourceNode = treeNodes.First(item => item.GetDataBoundItem<VariableCatalogSection>().Equals(source));
						var duplicateNode = treeNodes.First(item => item.GetDataBoundItem<VariableCatalogSection>().Equals(duplicate));
						if (!sourceNode.IsExpanded)
						{
							duplicateNode.Collapse();
						}
					}
				}
			}
		}

		private static IReadOnlyList<NTreeNode> GetAllTreeNodes(NTreeNode selectedNode)
		{
			// The walk starts at the first visible node of the root's owner collection. It returns
			// that node's descendants but not the node itself or any other top-level node.
			return GetAllTreeNodes(selectedNode.RootParent.OwnerCollection.FirstVisible as NTreeNode).ToList();

			static IEnumerable<NTreeNode> GetAllTreeNodes(NTreeNode node)
			{
				// The children are copied to a list first. The node's direct children are yielded
				// before the descendants of each child, so output goes level by level inside each
				// subtree.
				var innerNodes = node.Nodes.OfType<NTreeNode>().ToList();
				foreach (var innerNode in innerNodes)
				{
					yield return innerNode;
				}

				foreach (var innerNode in innerNodes.SelectMany(GetAllTreeNodes))
				{
					yield return innerNode;
				}
			}
		}

		internal static NCommand GetDeleteVariableCatalogSectionCommand(Func<NTreeNode> getSelectedNode,
			VariablesCatalogPresenter catalogPresenter, bool isContextMenuCommand, bool isEnabled)
		{
			// Uses the same context-menu rules as the add-section command: no tooltip heading or
			// image, a different icon, and isEnabled applied only at creation.
			var removeNodeCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.VariableCatalogSectionDelete,
				TooltipHeading = !isContextMenuCommand,
				TooltipImage = !isContextMenuCommand,
				TooltipText = Resources.VariableCatalog_DeleteCatalog,
			});

			removeNodeCommand.Properties.ImageInfo.Image = isContextMenuCommand
				? Resources.Delete_16
				: Resources.DeleteFolder16;

			removeNodeCommand.Click += (_, _) =>
			{
				var selectedNode = getSelectedNode();
				if (selectedNode == null)
				{
					return;
				}

				RecursivelyRemoveCatalog(selectedNode);
			};
			removeNodeCommand.Enabled = isEnabled;

			return removeNodeCommand;

			void RecursivelyRemoveCatalog(NTreeNode selectedNode)
			{
				// The list comes from GetAllChildren with true on the selected node's section.
				// Each pass removes only sections that currently have no children in the catalog,
				// so children are removed before their parents.
				var nodes = selectedNode.GetDataBoundItem<VariableCatalogSection>()
					.GetAllChildren(catalogPresenter.VariablesCatalog, true).ToList();

				while (nodes.Any())
				{
					// Where is evaluated lazily over a snapshot, so a parent checked after its
					// last child was removed in this pass can be removed in the same pass. For
					// example, the order C, B, A, with C inside B inside A, is cleared in one
					// pass.
					foreach (var node in nodes.ToList().Where(s => !(catalogPresenter.VariablesCatalog.GetChildren(s)).Any()))
					{
						catalogPresenter.VariablesCatalog.Remove(node);
						nodes.Remove(node);
					}
				}
			}
		}

		/// <summary>
		/// No Click handler is attached; the caller wires up any behaviour. TooltipShortcut is on,
		/// but no shortcut is set.
		/// </summary>
		internal static NCommand GetEmptyCommand(string text, string toolTipText, Bitmap image)
		{
			var showCommand = new NCommand(new NCommandProperties
			{
				Text = text,
				TooltipHeading = true,
				TooltipImage = true,
				TooltipShortcut = true,
				TooltipText = toolTipText,
			});
			showCommand.Properties.ImageInfo.Image = image;

			return showCommand;
		}

		/// <summary>
		/// These static instances are shared by every command this class builds:
		/// DeleteVariablesService by delete clicks, and IndexedNameService by the section-naming
		/// code.
		/// </summary>
		private static readonly DeleteVariableService DeleteVariablesService = new();
		private static readonly GetIndexedNameService IndexedNameService = new();
	}
}
