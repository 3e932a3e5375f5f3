/*
 * Keeps a set of command contexts so every checked command in them can be unchecked together.
 */
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
	internal class MenuGroup
	{
		List<NCommandContext> list;
		
		public MenuGroup(NCommandContext[] contexts)
		{
			list = new List<NCommandContext>( contexts );
		}

		internal void ResetCommandsWithClick()
		{
			foreach (NCommandContext item in list)
			{
				foreach (NCommand com in item.GetCommands())
				{
					if( com.Checked )
					{
						// Clicking runs the command's own handler, whereas ResetCommands only sets
						// Checked to false.
						com.PerformClick();
					}
				}
			}
		}
		
		internal void ResetCommands()
		{
			foreach (NCommandContext item in list)
			{
				foreach (NCommand com in item.GetCommands())
				{
					if( com.Checked )
					{
						com.Checked = false;
					}
				}
			}
		}
	}
}
