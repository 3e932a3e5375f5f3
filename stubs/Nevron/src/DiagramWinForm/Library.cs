// Stands in for Nevron.Diagram.WinForm's library browser: a band a library document, each
// showing the masters of its document as a list to drag from.
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;

namespace Nevron.Diagram.WinForm
{
	public class NLibraryViewItem
	{
		public NLibraryViewItem(NMaster master)
		{
			Master = master;
		}

		public NMaster Master { get; }
		public override string ToString() => Master.Name;
	}

	public class NLibraryView : ListBox
	{
		public NLibraryView(NLibraryDocument document)
		{
			Document = document;
			Dock = DockStyle.Fill;
			Items.AddRange(document.Nodes.OfType<NMaster>().Select(m => (object)new NLibraryViewItem(m)).ToArray());
		}

		public NLibraryDocument Document { get; }
	}

	public class NLibraryGroup : TabPage
	{
		public NLibraryGroup(NLibraryDocument document) : base(document.Info.Title ?? document.Name)
		{
			View = new NLibraryView(document);
			Controls.Add(View);
		}

		public NLibraryView View { get; }
		public NLibraryDocument Document => View.Document;
	}

	public class NLibraryBrowser : TabControl
	{
		public NLibraryGroup ActiveBand
		{
			get => SelectedTab as NLibraryGroup;
			set => SelectedTab = value;
		}

		public NLibraryGroup OpenLibraryGroup(NLibraryDocument document)
		{
			var group = new NLibraryGroup(document);
			TabPages.Add(group);
			return group;
		}
	}

	public class NDocumentView : UserControl
	{
	}
}
