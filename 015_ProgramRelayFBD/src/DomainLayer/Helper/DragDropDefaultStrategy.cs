/*
 * Every drag is rejected: enter, over and drop each return false, so nothing can be dropped
 * through this strategy.
 */
using System.Windows.Forms;

using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Helper
{
	class DragDropDefaultStrategy : IDragDropElementStrategy
	{
		public bool Drop(DragEventArgs e)
		{
			return false;
		}
		public bool CanDropOnEnter(DragEventArgs e)
		{
			return false;
		}
		public bool CanDropOnOver(DragEventArgs e)
		{
			return false;
		}
	}
}
