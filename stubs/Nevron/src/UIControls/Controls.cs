// Stands in for Nevron.UI.WinForm.Controls' skinned controls. Each derives from the WinForms
// control it stands for; palettes, borders, fills and tooltips are kept as plain settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public enum GroupBoxStyle
	{
		Default,
		Standard,
		Factored
	}

	public enum FillStyle
	{
		None,
		ColorFill,
		Gradient,
		SolidFill
	}

	public enum TabAlign
	{
		Top,
		Bottom,
		Left,
		Right
	}

	public enum BackgroundType
	{
		Solid,
		Gradient,
		Transparent
	}

	public enum PaletteInheritance
	{
		None,
		BaseScheme,
		All
	}

	public class NButtonProperties
	{
		public int BorderOffset { get; set; }
		public bool ShowFocusRect { get; set; } = true;
		public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
	}

	public class NFillInfo
	{
		public bool Draw { get; set; } = true;
		public Color Color { get; set; } = SystemColors.Control;
		public Color Gradient1 { get; set; } = SystemColors.Control;
		public Color Gradient2 { get; set; } = SystemColors.Control;
		public FillStyle FillStyle { get; set; }
	}

	public class NShadowInfo
	{
		public bool Draw { get; set; }
	}

	public class NForm : Form
	{
		public NPalette Palette { get; set; } = new NPalette();
		public bool UseThemeFont { get; set; }

		/// <summary>
		/// Whether the caption shows the system menu and its buttons.
		/// </summary>
		public bool SystemMenu
		{
			get => ControlBox;
			set => ControlBox = value;
		}

		/// <summary>
		/// CloseButton is only stored here, so the caption's close button stays as ControlBox
		/// leaves it.
		/// </summary>
		public bool CloseButton { get; set; } = true;

		public bool ShowCaptionImage
		{
			get => ShowIcon;
			set => ShowIcon = value;
		}
	}

	public class NButton : Button
	{
		public NPalette Palette { get; set; } = new NPalette();
		public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
		public bool TransparentBackground { get; set; }

		/// <summary>
		/// Whether the button takes the focus when clicked or tabbed to.
		/// </summary>
		public bool Selectable
		{
			get => GetStyle(ControlStyles.Selectable);
			set => SetStyle(ControlStyles.Selectable, value);
		}
	}

	public class NCheckBox : CheckBox
	{
		public NPalette Palette { get; set; } = new NPalette();
		public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
		public bool TransparentBackground { get; set; }
	}

	public class NTextBox : TextBox
	{
		public NPalette Palette { get; set; } = new NPalette();
		public NBorder Border { get; } = new NBorder();
	}

	public class NGroupBox : GroupBox
	{
		public NPalette Palette { get; set; } = new NPalette();
		public GroupBoxStyle Style { get; set; }
	}

	public class NComboBox : ComboBox
	{
		public NPalette Palette { get; set; } = new NPalette();
		public NListProperties ListProperties { get; } = new NListProperties();
	}

	public class NDataGridView : DataGridView
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NDateTimePicker : DateTimePicker
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NNumericUpDown : NumericUpDown
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NListView : ListView
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NListBoxItem
	{
		public NListBoxItem()
		{
		}

		public NListBoxItem(object tag, string text)
		{
			Tag = tag;
			Text = text;
		}

		public string Text { get; set; }
		public object Tag { get; set; }
		public override string ToString() => Text;
	}

	public class NListBox : ListBox
	{
		public NBorder Border { get; } = new NBorder();
		public bool ColumnOnLeft { get; set; } = true;
		public object SelectedItemTag => (SelectedItem as NListBoxItem)?.Tag ?? SelectedItem;
	}

	public class NTabControl : TabControl
	{
		public event EventHandler SelectedTabChanged;

		public NPalette Palette { get; set; } = new NPalette();
		/// <summary>
		/// Selectable is only stored here, unlike NButton's, which changes the control style.
		/// </summary>
		public bool Selectable { get; set; }

		/// <summary>
		/// Space inside the control around the tabs and pages (the WinForms tab control's own
		/// Padding is the padding of a tab's text instead).
		/// </summary>
		public new Padding Padding { get; set; }

		public new NTabPage SelectedTab
		{
			get => base.SelectedTab as NTabPage;
			set => base.SelectedTab = value;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			SelectedTabChanged?.Invoke(this, e);
		}
	}

	public class NTabPage : TabPage
	{
		public NTabPage()
		{
		}

		public NTabPage(string text) : base(text)
		{
		}
	}

	public class NTab
	{
		public NTab()
		{
		}

		public NTab(string text, string tooltip)
		{
			Text = text;
			Tooltip = tooltip;
		}

		public NTab(string text, string tooltip, int imageIndex) : this(text, tooltip)
		{
			ImageIndex = imageIndex;
		}

		public string Text { get; set; }
		public int ImageIndex { get; set; } = -1;
		public string Tooltip { get; set; }
		public object Param { get; set; }
	}

	public class NTabCollection : Collection<NTab>
	{
		internal event EventHandler Changed;

		public void AddRange(NTab[] tabs)
		{
			foreach (var tab in tabs)
			{
				Add(tab);
			}
		}

		protected override void InsertItem(int index, NTab item)
		{
			base.InsertItem(index, item);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A strip of tabs, one button a tab; clicking a tab selects it. A strip with tabs always has
	/// one selected: the first tab added becomes the selected one, a selection past the last tab
	/// removed falls back to the last tab, and no selection is taken only when no tab is left.
	/// </summary>
	public class NTabStrip : FlowLayoutPanel
	{
		private int _selectedIndex = -1;

		public NTabStrip()
		{
			Tabs.Changed += (sender, args) =>
			{
				_selectedIndex = Tabs.Count == 0 ? -1 : Math.Min(Math.Max(_selectedIndex, 0), Tabs.Count - 1);
				Rebuild();
			};
		}

		public event EventHandler SelectedTabChanged;

		public NTabCollection Tabs { get; } = new NTabCollection();
		/// <summary>
		/// HasArrows, Selectable, Transparent and Palette are only stored in this stub, and the
		/// strip draws no scroll arrows.
		/// </summary>
		public bool HasArrows { get; set; }
		public bool Selectable { get; set; }
		public bool Transparent { get; set; }
		public NPalette Palette { get; set; } = new NPalette();

		/// <summary>
		/// This stub keeps only a flow direction. Setting Left reads back as Right, and setting
		/// Bottom reads back as Top. The tab buttons are only stacked or lined up and are never
		/// moved to another side of the strip.
		/// </summary>
		public TabAlign TabAlign
		{
			get => FlowDirection == FlowDirection.TopDown ? TabAlign.Right : TabAlign.Top;
			set => FlowDirection = value == TabAlign.Left || value == TabAlign.Right ? FlowDirection.TopDown : FlowDirection.LeftToRight;
		}

		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				if (_selectedIndex == value || value >= Tabs.Count || value < 0 && Tabs.Count > 0)
				{
					return;
				}
				_selectedIndex = value;
				Rebuild();
				SelectedTabChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		[Bindable(true)]
		public NTab SelectedTab
		{
			get => _selectedIndex >= 0 && _selectedIndex < Tabs.Count ? Tabs[_selectedIndex] : null;
			set => SelectedIndex = Tabs.IndexOf(value);
		}

		private void Rebuild()
		{
			SuspendLayout();
			Controls.Clear();
			for (var i = 0; i < Tabs.Count; i++)
			{
				var index = i;
				var button = new CheckBox
				{
					Appearance = Appearance.Button,
					AutoSize = true,
					Text = Tabs[i].Text,
					Checked = i == _selectedIndex
				};
				button.Click += (sender, args) => SelectedIndex = index;
				Controls.Add(button);
			}
			ResumeLayout();
		}
	}

	public class NSplitter : Splitter
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NUIPanel : Panel
	{
		public NBorder Border { get; } = new NBorder();
		public NFillInfo FillInfo { get; } = new NFillInfo();
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NRichTextLabelStyle
	{
		public TextRenderMode TextRenderMode { get; set; }
		public NThemeFontInfo FontInfo { get; set; }
		public NStandard3DFrameStyle FrameStyle { get; set; }
	}

	/// <summary>
	/// The text and image of a rich text label. The text is markup: line breaks are br tags and
	/// links are a tags, which the label shows as plain text; clicking the label follows its first
	/// link.
	/// </summary>
	public class NRichTextLabelItem
	{
		private readonly Label _owner;
		private string _text;

		internal NRichTextLabelItem(Label owner)
		{
			_owner = owner;
			_owner.Click += (sender, args) =>
			{
				var link = Regex.Match(_text ?? string.Empty, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
				if (link.Success)
				{
					HyperLinkClick?.Invoke(this, new NHyperLinkEventArgs(link.Groups[1].Value));
				}
			};
		}

		public event EventHandler<NHyperLinkEventArgs> HyperLinkClick;

		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				var plain = Regex.Replace(value ?? string.Empty, "<br\\s*/?>", Environment.NewLine, RegexOptions.IgnoreCase);
				_owner.Text = WebUtility.HtmlDecode(Regex.Replace(plain, "<[^>]+>", string.Empty));
			}
		}

		public Image Image
		{
			get => _owner.Image;
			set => _owner.Image = value;
		}

		/// <summary>
		/// ImageSize, ImageSizeMode, ImageTextSpacing, Padding and Style are only stored in this
		/// stub and do not change the label's layout.
		/// </summary>
		public NSize ImageSize { get; set; } = new NSize(16, 16);
		public ImageSizeMode ImageSizeMode { get; set; }
		public int ImageTextSpacing { get; set; }

		public bool ClipText
		{
			get => _owner.AutoEllipsis;
			set => _owner.AutoEllipsis = value;
		}

		/// <summary>
		/// In this stub, ContentAlign and TextAlign both read and set the label's single TextAlign,
		/// so setting one changes the other.
		/// </summary>
		public ContentAlignment ContentAlign
		{
			get => _owner.TextAlign;
			set => _owner.TextAlign = value;
		}

		public ContentAlignment ImageAlign
		{
			get => _owner.ImageAlign;
			set => _owner.ImageAlign = value;
		}

		public ContentAlignment TextAlign
		{
			get => _owner.TextAlign;
			set => _owner.TextAlign = value;
		}

		public NPadding TextMargins
		{
			get => new NPadding { Left = _owner.Padding.Left, Top = _owner.Padding.Top, Right = _owner.Padding.Right, Bottom = _owner.Padding.Bottom };
			set => _owner.Padding = new Padding(value.Left, value.Top, value.Right, value.Bottom);
		}

		public NPadding Padding { get; set; }

		public NRichTextLabelStyle Style { get; } = new NRichTextLabelStyle();
	}

	public class NRichTextLabel : Label, ISupportInitialize
	{
		public NRichTextLabel()
		{
			Item = new NRichTextLabelItem(this);
		}

		// The label lays its item out as each property is set, so there is nothing to hold back.
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public NRichTextLabelItem Item { get; }
		public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
		public NFillInfo FillInfo { get; } = new NFillInfo();
		public NShadowInfo ShadowInfo { get; } = new NShadowInfo();
		public NBorder Border { get; } = new NBorder();
		public NPalette Palette { get; set; } = new NPalette();

		public NPadding ClientPadding
		{
			get => Item.TextMargins;
			set => Item.TextMargins = value;
		}
	}

	public class NTreeView : TreeView
	{
		public NPalette Palette { get; set; } = new NPalette();
	}

	public class NPushButtonElement
	{
		public string Text { get; set; }
		public object Tag { get; set; }
		public int Id { get; set; }
	}

	/// <summary>
	/// Orders light items by their text.
	/// </summary>
	public class NLightUIItemComparer : IComparer
	{
		public virtual int Compare(object o1, object o2) =>
			string.Compare((o1 as NLightUIItem)?.Text, (o2 as NLightUIItem)?.Text, StringComparison.CurrentCulture);
	}
}
