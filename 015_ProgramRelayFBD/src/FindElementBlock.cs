/*
 * Narrows the drop-down to function blocks on the active layer that have a variable-name list.
 * Each key is the title id joined to the identificator.
 */
using System.Windows.Forms;
using System.IO.Ports;
using System.ComponentModel;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.Collections;

namespace ProgramRelayFBD
{
	internal class FindElementBlock : FindElementVarStore
	{
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			DrawingDocument document = Program.ptrForm.GetActiveDocument();
			
			// With no active document the keys from the last call are returned unchanged.
			if( document != null )
			{
				listElements.Clear();
				
				NNodeList list = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ElementBlock)));
				foreach( ElementBlock item in list)
				{
					if( item.ListNameVariableFB != null )
					{
						// Keys that collide overwrite each other, so the last block with that text
						// wins.
						listElements[ item.TitleId + item.Identificator] = item;
					}
				}
			}
			
		    return new StandardValuesCollection(listElements.Keys);
		}
	}
}
