/*
 * Harmony prefix on the tree item's selection request; returning false skips the original method.
 */
using System.Windows.Forms;
using HarmonyLib;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.Details.MethodInjection;

[HarmonyPatch(typeof(NLightUIItem), "RequestSelection", new System.Type[] { typeof(bool), typeof(ItemSelectionAction) })]
internal class MultiSelectTreeViewFixer
{
	private static bool Prefix(NLightUIItem __instance, bool select, ItemSelectionAction action)
	{
		// A right click with no modifier keys on an already selected node, while more than one
		// node is selected, would clear the selection. Skipping it keeps the multi-selection.
		if (action == ItemSelectionAction.ClearAndSelect && Control.ModifierKeys == Keys.None && Control.MouseButtons == System.Windows.Forms.MouseButtons.Right && __instance is NTreeNode { Selected: not false } nTreeNode && nTreeNode.Host is NTreeViewEx { SelectedNodes: { Length: > 1 } })
		{
			return false;
		}
		return true;
	}
}
