// Stands in for Nevron.Diagram.WinForm's library browser: a band a library document, each
// showing the masters of its document as a list to select and drag from, and the generator of
// a master's image.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;

namespace Nevron.Diagram
{
	/// <summary>
	/// Draws the nodes of a master, in the master's unit, scaled into an image of the given size.
	/// </summary>
	public class NMasterImageGenerator
	{
		public Bitmap GenerateImage(NMaster master, NSize size)
		{
			var image = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			var models = master.ChildNodes.OfType<NModel>().ToList();
			var bounds = models.Count == 0 ? NRectangleF.Empty : models.Select(m => m.Bounds).Aggregate(NRectangleF.Union);
			using (var graphics = Graphics.FromImage(image))
			{
				graphics.Clear(Color.Transparent);
				if (bounds.Width <= 0 || bounds.Height <= 0)
				{
					return image;
				}
				var scale = Math.Min(image.Width / bounds.Width, image.Height / bounds.Height);
				graphics.TranslateTransform((image.Width - bounds.Width * scale) / 2, (image.Height - bounds.Height * scale) / 2);
				graphics.ScaleTransform(scale, scale);
				graphics.TranslateTransform(-bounds.X, -bounds.Y);
				var transform = new NMatrix2DF(scale, 0, 0, scale, (image.Width - bounds.Width * scale) / 2 - bounds.X * scale,
					(image.Height - bounds.Height * scale) / 2 - bounds.Y * scale);
				var pixel = 1 / new NMeasurementUnitConverter(graphics.DpiX, graphics.DpiY).ConvertX(master.Unit, NMetricUnit.Pixel, 1);
				foreach (var node in master.ChildNodes)
				{
					NPainter.Paint(graphics, transform, pixel, node, null);
				}
			}
			return image;
		}
	}
}

namespace Nevron.Diagram.WinForm
{
	public enum LibraryViewStyle
	{
		LargeContent
	}

	/// <summary>
	/// A master as the library view shows it.
	/// </summary>
	[Serializable]
	public class NLibraryViewItem : NNode
	{
		public NLibraryViewItem(NMaster master)
		{
			Master = master;
			Name = master.Name;
		}

		public NMaster Master { get; }
		public override string ToString() => Master.Name;
	}

	/// <summary>
	/// The view of a library document: its masters one row each, scrolled by the scroll bar and
	/// the mouse wheel where they do not fit. Clicking a row selects its master; dragging it out
	/// gives the master to a drawing view.
	/// </summary>
	public class NLibraryView : NView
	{
		private const int RowHeight = 20;

		private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right, SmallChange = RowHeight, Visible = false };

		public NLibraryView(NLibraryDocument document)
		{
			Dock = DockStyle.Fill;
			BackColor = SystemColors.Window;
			WindowBackColor = SystemColors.Window;
			Document = document;
			ReplaceTool(NDWFR.ToolLibraryMove, new NLibraryMoveTool(), true);
			_scrollBar.ValueChanged += (sender, e) => Invalidate();
			Controls.Add(_scrollBar);
		}

		/// <summary>
		/// The width of the rows, less the scroll bar where it shows.
		/// </summary>
		private int RowWidth => ClientSize.Width - (_scrollBar.Visible ? _scrollBar.Width : 0);

		/// <summary>
		/// The scroll bar spans the rows of the masters and shows where they are higher than the view.
		/// </summary>
		private void UpdateScrollBar(int count)
		{
			var height = count * RowHeight;
			_scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
			_scrollBar.Maximum = Math.Max(0, height - 1);
			_scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value, height - ClientSize.Height));
			_scrollBar.Visible = height > ClientSize.Height;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBar(Masters.Length);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			UpdateScrollBar(Masters.Length);
			_scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value - e.Delta / 120 * 3 * RowHeight,
				_scrollBar.Maximum - _scrollBar.LargeChange + 1));
		}

		public new NLibraryDocument Document
		{
			get => base.Document as NLibraryDocument;
			set => base.Document = value;
		}

		private bool _isSorted;

		/// <summary>
		/// The masters are listed by name rather than in the order of the document.
		/// </summary>
		public bool IsSorted
		{
			get => _isSorted;
			set
			{
				_isSorted = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The masters are shown in the groups of the library; the plain list shows them in one
		/// list either way.
		/// </summary>
		public bool IsGrouped { get; set; }

		private NMaster[] Masters
		{
			get
			{
				var masters = Document?.ChildNodes.OfType<NMaster>() ?? Enumerable.Empty<NMaster>();
				return (_isSorted ? masters.OrderBy(master => master.Name, StringComparer.CurrentCulture) : masters).ToArray();
			}
		}

		/// <summary>
		/// The item of the row at the point.
		/// </summary>
		public override NNodeList HitTestViewContent(NPointF devicePoint, int depth, INFilter filter)
		{
			var hits = new NNodeList();
			var masters = Masters;
			var row = (int)Math.Floor((devicePoint.Y + _scrollBar.Value) / RowHeight);
			if (row >= 0 && row < masters.Length && devicePoint.X >= 0 && devicePoint.X < RowWidth)
			{
				var item = new NLibraryViewItem(masters[row]);
				if (filter == null || filter.Filter(item))
				{
					hits.Add(item);
				}
			}
			return hits;
		}

		protected override void OnUnhandledMouseDown(MouseEventArgs e)
		{
			var item = HitTestViewContent(new NPointF(e.Location), 1, null).FirstOrDefault() as NLibraryViewItem;
			if (item == null)
			{
				Selection.DeselectAll();
			}
			else
			{
				Selection.SingleSelect(item.Master);
			}
		}

		protected override void PaintDocument(Graphics graphics)
		{
			graphics.ResetTransform();
			var masters = Masters;
			UpdateScrollBar(masters.Length);
			for (var i = 0; i < masters.Length; i++)
			{
				var bounds = new Rectangle(0, i * RowHeight - _scrollBar.Value, RowWidth, RowHeight);
				var selected = Selection.Contains(masters[i]);
				if (selected)
				{
					graphics.FillRectangle(SystemBrushes.Highlight, bounds);
				}
				TextRenderer.DrawText(graphics, masters[i].Name, Font, bounds, selected ? SystemColors.HighlightText : ForeColor,
					TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}
	}

	/// <summary>
	/// A band of a navigation pane: a page with a caption and its images.
	/// </summary>
	public class NNavigationPaneBand : TabPage
	{
		public NNavigationPaneBand(string text) : base(text)
		{
		}

		public Image SmallImage { get; set; }
		public Image Image { get; set; }
	}

	public class NLibraryGroup : NNavigationPaneBand
	{
		public NLibraryGroup(NLibraryDocument document) : base(string.IsNullOrEmpty(document.Info.Title) ? document.Name : document.Info.Title)
		{
			View = new NLibraryView(document);
			Controls.Add(View);
		}

		public NLibraryView View { get; }
		public NLibraryDocument Document => View.Document;
	}

	public class NNavigationPaneCaption
	{
		public NRichTextLabelStyle Style { get; } = new NRichTextLabelStyle();
	}

	/// <summary>
	/// The library browser: one band a library document.
	/// </summary>
	public class NLibraryBrowser : TabControl, System.ComponentModel.ISupportInitialize
	{
		public TabPageCollection Bands => TabPages;
		public NNavigationPaneCaption CaptionItem { get; } = new NNavigationPaneCaption();
		public NPalette Palette { get; set; } = new NPalette();
		public NCommand ContextMenuGroup { get; set; }
		public int ButtonsPreferredHeight { get; set; }
		public bool DisplayOptionsCommand { get; set; }
		public bool DrawBorder { get; set; }
		public bool IsCollapsible { get; set; }
		public LibraryViewStyle ViewStyle { get; set; }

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

		public void BeginInit() => SuspendLayout();
		public void EndInit() => ResumeLayout();
	}

	/// <summary>
	/// A control that shows a document; Suspend and Resume bracket changes that are drawn once,
	/// at the end.
	/// </summary>
	public class NDocumentView : UserControl
	{
		private int _suspended;

		public void Suspend()
		{
			if (_suspended++ == 0)
			{
				SuspendLayout();
			}
		}

		public void Resume()
		{
			if (_suspended == 0 || --_suspended > 0)
			{
				return;
			}
			ResumeLayout(true);
			Invalidate(true);
		}
	}
}
