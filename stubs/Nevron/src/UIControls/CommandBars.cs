// Stands in for Nevron.UI.WinForm.Controls' command bars: toolbars and the menu bar lay their
// commands out plainly as a tool strip; the command bars manager docks them at the top of its
// form and runs the contexts whose shortcut is pressed.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public class NDockingToolbar : ToolStrip
	{
		public NDockingToolbar()
		{
			Commands.Changed += (sender, args) => Rebuild();
			Dock = DockStyle.Top;
		}

		public NDockingToolbar(string text) : this()
		{
			Text = text;
		}

		public NCommandCollection Commands { get; } = new NCommandCollection();
		public NPalette Palette { get; set; } = new NPalette();
		public bool AllowHide { get; set; } = true;
		/// <summary>
		/// CanFloat, Moveable, HasGripper, AllowHide, the row indices and DefaultLocation are only
		/// stored in this stub. The strip always stays docked at the top and cannot be dragged,
		/// hidden or floated, whereas Nevron's docking toolbars can be moved and floated.
		/// </summary>
		public bool CanFloat { get; set; } = true;
		public bool HasPendantCommand { get; set; } = true;
		public bool HasGripper { get; set; } = true;
		public bool Moveable { get; set; } = true;
		public bool ShowTooltips { get; set; } = true;
		public bool AutoDropDownDelay { get; set; }
		public int PrefferedRowIndex { get; set; }
		public int RowIndex { get; set; }
		public Point DefaultLocation { get; set; }
		public BackgroundType BackgroundType { get; set; }
		public CommandStyle DefaultCommandStyle { get; set; }
		public Size CommandSize { get; set; }

		public Size ImageSize
		{
			get => ImageScalingSize;
			set => ImageScalingSize = value;
		}

		private readonly List<Action> _unsubscribe = new List<Action>();

		/// <summary>
		/// Builds the strip's items from the commands, asking each for its state first.
		/// </summary>
		public void Rebuild()
		{
			_unsubscribe.ForEach(unsubscribe => unsubscribe());
			_unsubscribe.Clear();
			Items.Clear();
			foreach (var command in Commands)
			{
				command.QueryState();
				if (!command.Properties.Visible)
				{
					continue;
				}
				if (command.Properties.BeginGroup && Items.Count > 0)
				{
					Items.Add(new ToolStripSeparator());
				}
				Items.Add(CreateItem(command));
			}
		}

		/// <summary>
		/// The commands have their texts and images by the time the window shows, so the items
		/// are built again then.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Rebuild();
		}

		/// <summary>
		/// The item follows the enabled and checked state of its command.
		/// </summary>
		private void Follow(NCommand command, ToolStripItem item)
		{
			EventHandler handler = (sender, args) =>
			{
				item.Enabled = command.Enabled;
				if (item is ToolStripButton button)
				{
					button.Checked = command.Checked;
				}
			};
			command.StateChanged += handler;
			_unsubscribe.Add(() => command.StateChanged -= handler);
		}

		private ToolStripItem CreateItem(NCommand command)
		{
			if (command is NControlHostCommand host && (host.Control != null || host is NComboBoxCommand))
			{
				var control = (host as NComboBoxCommand)?.HostedComboBox ?? host.Control;
				control.Width = host.PrefferedWidth;
				return new ToolStripControlHost(control);
			}
			var image = command.Properties.GetImage();
			var text = command.Properties.Text;
			var style = command.Properties.Style == CommandStyle.Image && image != null ? ToolStripItemDisplayStyle.Image :
				command.Properties.Style == CommandStyle.Text || image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
			if (command.Commands.Count > 0)
			{
				// A command of a context runs it from its button; its arrow shows the sub-commands.
				ToolStripDropDownItem dropDown = command.Context == null
					? new ToolStripDropDownButton(text, image) { DisplayStyle = style, Enabled = command.Enabled }
					: new ToolStripSplitButton(text, image) { DisplayStyle = style, Enabled = command.Enabled };
				if (dropDown is ToolStripSplitButton split)
				{
					split.ButtonClick += (sender, args) => command.PerformClick();
				}
				dropDown.DropDownOpening += (sender, args) =>
				{
					dropDown.DropDownItems.Clear();
					CommandMenu.Fill(dropDown.DropDownItems, command.Commands);
				};
				dropDown.DropDownItems.Add(new ToolStripMenuItem());
				Follow(command, dropDown);
				return dropDown;
			}
			var button = new ToolStripButton(text, image)
			{
				DisplayStyle = style,
				Enabled = command.Enabled,
				Checked = command.Checked,
				ToolTipText = command.Properties.TooltipText
			};
			button.Click += (sender, args) =>
			{
				command.PerformClick();
				button.Checked = command.Checked;
			};
			Follow(command, button);
			return button;
		}
	}

	public class NToolbar : NDockingToolbar
	{
	}

	public class NMenuBar : NDockingToolbar
	{
	}

	[Serializable]
	public class NRange
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	public class NEditorConfig
	{
		public bool HasKeyboardButton { get; set; } = true;
		public bool HasMenuOptionsButton { get; set; } = true;
		public bool HasPaletteButton { get; set; } = true;
	}

	public class NToolbarCollection : Collection<NDockingToolbar>
	{
		internal event Action<NDockingToolbar> Added;

		protected override void InsertItem(int index, NDockingToolbar item)
		{
			base.InsertItem(index, item);
			Added?.Invoke(item);
		}
	}

	public class NCommandContextCollection : Collection<NCommandContext>
	{
		public void AddRange(NCommandContext[] contexts)
		{
			foreach (var context in contexts)
			{
				Add(context);
			}
		}
	}

	public class NRangeCollection : Collection<NRange>
	{
		public void AddRange(NRange[] ranges)
		{
			foreach (var range in ranges)
			{
				Add(range);
			}
		}
	}

	/// <summary>
	/// Docks its toolbars at the top of the parent control and runs the context whose shortcut is
	/// pressed there.
	/// </summary>
	public class NCommandBarsManager : Component, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private Control _parentControl;

		public NCommandBarsManager()
		{
			Toolbars.Added += Dock;
		}

		public NCommandBarsManager(IContainer container) : this()
		{
			container?.Add(this);
		}

		public event KeyEventHandler PreviewKeyDown;

		public NCommandContextCollection Contexts { get; } = new NCommandContextCollection();
		public NToolbarCollection Toolbars { get; } = new NToolbarCollection();
		public NRangeCollection Ranges { get; } = new NRangeCollection();
		public NEditorConfig EditorConfig { get; } = new NEditorConfig();
		public NPalette Palette { get; set; } = new NPalette();
		public PaletteInheritance PaletteInheritance { get; set; }
		/// <summary>
		/// AllowCustomize is only stored here, and this stub offers no way to customize the
		/// toolbars.
		/// </summary>
		public bool AllowCustomize { get; set; }

		public Control ParentControl
		{
			get => _parentControl;
			set
			{
				if (_parentControl is Form oldForm)
				{
					oldForm.KeyDown -= OnParentKeyDown;
				}
				_parentControl = value;
				if (_parentControl is Form form)
				{
					form.KeyPreview = true;
					form.KeyDown += OnParentKeyDown;
				}
				foreach (var toolbar in Toolbars)
				{
					Dock(toolbar);
				}
			}
		}

		private void Dock(NDockingToolbar toolbar)
		{
			if (_parentControl == null || _parentControl.Controls.Contains(toolbar))
			{
				return;
			}
			toolbar.Dock = DockStyle.Top;
			toolbar.Rebuild();
			_parentControl.Controls.Add(toolbar);
		}

		private void OnParentKeyDown(object sender, KeyEventArgs e)
		{
			PreviewKeyDown?.Invoke(sender, e);
			if (e.Handled)
			{
				return;
			}
			var context = Contexts.FirstOrDefault(c => c.Properties.Shortcut?.Matches(e.KeyData) == true);
			if (context != null)
			{
				context.Execute(context.GetCommands().FirstOrDefault());
				e.Handled = true;
				return;
			}
			var command = Toolbars.SelectMany(t => All(t.Commands)).FirstOrDefault(c => c.Properties.Shortcut?.Matches(e.KeyData) == true);
			if (command != null)
			{
				command.PerformClick();
				e.Handled = true;
			}
		}

		private static IEnumerable<NCommand> All(IEnumerable<NCommand> commands) =>
			commands.SelectMany(c => new[] { c }.Concat(All(c.Commands)));
	}

	public enum PredefinedFrame
	{
		VisibleBorderAndCaption
	}

	public class NUIManagerController : Component, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public NUIManagerController()
		{
		}

		public NUIManagerController(IContainer container)
		{
			container?.Add(this);
		}

		/// <summary>
		/// In this stub the palette, frame and menu options are kept as settings and are never
		/// applied to TopLevelControl or its forms.
		/// </summary>
		public NPalette Palette { get; set; } = new NPalette();
		public PredefinedFrame PredefinedFrame { get; set; }
		public NMenuOptions MenuOptions { get; } = new NMenuOptions();
		public Control TopLevelControl { get; set; }
	}

	/// <summary>
	/// The look of a part of a tooltip: its image, alignment, padding and font.
	/// </summary>
	public class NTooltipItem
	{
		public AutoSizeMask AutoSizeMask { get; set; }
		public Image Image { get; set; }
		public ContentAlignment ImageAlign { get; set; }
		public ContentAlignment TextAlign { get; set; }
		public NPadding Padding { get; set; }
		public bool TreatAsOneEntity { get; set; }
		public NRichTextLabelStyle Style { get; } = new NRichTextLabelStyle();
	}

	public class NTooltip : Component
	{
		public NTooltip()
		{
		}

		public NTooltip(IContainer container)
		{
			container?.Add(this);
		}

		public NTooltipItem Heading { get; } = new NTooltipItem();
		public NTooltipItem Content { get; } = new NTooltipItem();
		/// <summary>
		/// This stub never shows a tooltip, so the heading, content, rounding and delays are only
		/// stored.
		/// </summary>
		public bool HasRounding { get; set; }
		public int ShowDelay { get; set; }
		public int HideDelay { get; set; }
	}

	public class NStatusBarPanel : Label
	{
		public NStatusBarPanel()
		{
			AutoSize = true;
		}

		public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
		/// <summary>
		/// Selectable is only stored here, and it does not change how the label takes focus.
		/// </summary>
		public bool Selectable { get; set; } = true;
	}
}
