using System;
using System.Linq;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Helpers
{
	internal static class TreeViewExtensions
	{
		/// <summary>
		/// Finds the first node, at any depth, whose tag is a T that the predicate accepts.
		/// </summary>
		public static bool TryFindNodeByTag<T>(this NTreeViewEx treeView, Func<T, bool> predicate, out NTreeNode node, out T tag)
			where T : class
		{
			foreach (var candidate in treeView.Nodes.SelectMany(root => new[] { root }.Concat(root.GetAllChildTreeNodes(true))))
			{
				if (candidate.Tag is T item && predicate(item))
				{
					node = candidate;
					tag = item;
					return true;
				}
			}

			node = null;
			tag = null;
			return false;
		}
	}
}
