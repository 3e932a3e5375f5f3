// Stands in for Nevron.UI.WinForm.Controls.NTreeList: a tree of light items with columns, shown
// as the tree view shows its nodes.
using System.Collections.Generic;

namespace Nevron.UI.WinForm.Controls
{
	public enum TreeListNodeNotesStyle
	{
		None,
		Boxed
	}

	public class NTreeListColumnHeader
	{
		public string Text { get; set; }
	}

	public class NTreeListColumn
	{
		public NTreeListColumnHeader Header { get; } = new NTreeListColumnHeader();
	}

	public class NTreeList : NTreeViewEx
	{
		public List<NTreeListColumn> Columns { get; } = new List<NTreeListColumn>();
		public TreeListNodeNotesStyle NotesStyle { get; set; }
		public bool ShowRowHeader { get; set; } = true;
	}
}
