// Stands in for the item collection of Nevron.UI.WinForm.Controls.NComboBox, which takes any
// collection of items at once; NComboBox keeps the WinForms item collection it derives.
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace Nevron.UI.WinForm.Controls
{
	public static class NComboBoxItems
	{
		public static void AddRange(this ComboBox.ObjectCollection items, ICollection values)
		{
			items.AddRange(values.Cast<object>().ToArray());
		}
	}
}
