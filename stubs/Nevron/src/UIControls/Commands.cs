// Stands in for Nevron.UI.WinForm.Controls' command model: command contexts (the logical
// commands with shortcuts and an Executed event), the commands that show them on menus,
// toolbars and context menus, and their properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Nevron.UI.WinForm.Controls
{
	public enum ShowArrowStyle
	{
		Never,
		Always,
		OnHovering
	}

	public enum CommandStyle
	{
		ImageAndText,
		Image,
		Text
	}

	public enum MenuAlignment
	{
		Left,
		Right
	}

	public enum ImageDrawMode
	{
		Normal,
		Stretch,
		Center,
		Auto,
		Disabled
	}

	[Serializable]
	public class NShortcut
	{
		public NShortcut(Keys key, Keys modifiers)
		{
			Key = key;
			Modifiers = modifiers;
		}

		public Keys Key { get; }
		public Keys Modifiers { get; }
		public Keys Keys => Key | Modifiers;
		public bool Matches(Keys keyData) => keyData == (Key | Modifiers);
	}

	public class NImageInfo
	{
		public Image Image { get; set; }
		public ImageDrawMode DrawMode { get; set; }
	}

	public class NMenuOptions
	{
		public Size CommandSize { get; set; }
		public Font DefaultFont { get; set; }
		public MenuAlignment Alignment { get; set; }
		public bool ImageSpace { get; set; } = true;
	}

	public class NCommandProperties
	{
		public int ID { get; set; } = -1;
		public string Text { get; set; } = string.Empty;
		public string TooltipText { get; set; }
		public bool TooltipHeading { get; set; } = true;
		public bool TooltipImage { get; set; } = true;
		public bool TooltipShortcut { get; set; } = true;
		public bool BeginGroup { get; set; }
		public bool CloseMenuOnClick { get; set; } = true;
		public bool Visible { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public int ImageIndex { get; set; } = -1;
		public ImageList ImageList { get; set; }
		public NImageInfo ImageInfo { get; set; } = new NImageInfo();
		public NShortcut Shortcut { get; set; } = new NShortcut(Keys.None, Keys.None);
		public object Tag { get; set; }
		public ShowArrowStyle ShowArrowStyle { get; set; }
		public CommandStyle Style { get; set; }
		public NMenuOptions MenuOptions { get; } = new NMenuOptions();

		/// <summary>
		/// A copy that a command takes from its context and then changes on its own.
		/// </summary>
		internal NCommandProperties Copy()
		{
			var copy = (NCommandProperties)MemberwiseClone();
			copy.ImageInfo = ImageInfo == null ? null : new NImageInfo { Image = ImageInfo.Image, DrawMode = ImageInfo.DrawMode };
			return copy;
		}

		internal Image GetImage() =>
			ImageInfo?.Image ?? (ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count ? ImageList.Images[ImageIndex] : null);
	}

	public class CommandEventArgs : EventArgs
	{
		public CommandEventArgs(NCommand command)
		{
			Command = command;
		}

		public NCommand Command { get; }
	}

	public class CommandContextEventArgs : EventArgs
	{
		public CommandContextEventArgs(NCommandContext context, NCommand command)
		{
			Context = context;
			Command = command;
		}

		public NCommandContext Context { get; }
		public NCommand Command { get; }
	}

	public class QueryCommandUIStateEventArgs : EventArgs
	{
		public QueryCommandUIStateEventArgs(NCommand command)
		{
			Command = command;
		}

		public NCommand Command { get; }
	}

	public delegate void CommandEventHandler(object sender, CommandEventArgs e);
	public delegate void CommandContextEventHandler(object sender, CommandContextEventArgs e);
	public delegate void QueryCommandUIStateEventHandler(object sender, QueryCommandUIStateEventArgs e);

	/// <summary>
	/// A logical command: the commands made from it or pointed at it start from its properties, and
	/// clicking any of them raises Executed.
	/// </summary>
	public class NCommandContext : Component
	{
		private readonly List<NCommand> _commands = new List<NCommand>();

		public event CommandContextEventHandler Executed;

		public NCommandProperties Properties { get; set; } = new NCommandProperties();
		public int RangeID { get; set; }

		/// <summary>
		/// The contexts grouped under this context.
		/// </summary>
		public NCommandContextCollection Contexts { get; } = new NCommandContextCollection();

		public NCommand CreateCommand() => new NCommand { Context = this };
		public NCommand[] GetCommands() => _commands.ToArray();

		public bool GetEnabled() => _commands.Count == 0 ? _enabled : _commands.All(c => c.Enabled);

		public void SetEnabled(bool enabled)
		{
			_enabled = enabled;
			_commands.ForEach(c => c.Enabled = enabled);
		}

		public bool GetChecked() => _commands.Count == 0 ? _checked : _commands.All(c => c.Checked);

		public void SetChecked(bool @checked)
		{
			_checked = @checked;
			_commands.ForEach(c => c.Checked = @checked);
		}

		private bool _enabled = true;
		private bool _checked;

		internal void Attach(NCommand command)
		{
			if (!_commands.Contains(command))
			{
				_commands.Add(command);
				command.Enabled = _enabled;
			}
		}

		internal void Detach(NCommand command) => _commands.Remove(command);

		public void Execute(NCommand command)
		{
			if (GetEnabled())
			{
				Executed?.Invoke(this, new CommandContextEventArgs(this, command));
			}
		}
	}

	public class NCommandCollection : IEnumerable<NCommand>
	{
		private readonly List<NCommand> _items = new List<NCommand>();
		private readonly NCommand _owner;

		public NCommandCollection()
		{
		}

		internal NCommandCollection(NCommand owner)
		{
			_owner = owner;
		}

		internal event EventHandler Changed;

		public int Count => _items.Count;
		public NCommand this[int index] => _items[index];

		public void Add(NCommand command) => Insert(_items.Count, command);

		public void Insert(int index, NCommand command)
		{
			_items.Insert(index, command);
			command.Parent = _owner;
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void AddRange(NCommand[] commands)
		{
			foreach (var command in commands)
			{
				Add(command);
			}
		}

		public void Remove(NCommand command)
		{
			if (_items.Remove(command))
			{
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Clear()
		{
			_items.Clear();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public bool Contains(NCommand command) => _items.Contains(command);
		public NCommand[] ToArray() => _items.ToArray();
		public IEnumerator<NCommand> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>
	/// A command on a menu, toolbar or context menu; its sub-commands open below it.
	/// </summary>
	public class NCommand : Component
	{
		private NCommandContext _context;
		private NCommandProperties _properties;

		public NCommand()
		{
			Commands = new NCommandCollection(this);
		}

		public NCommand(NCommandProperties properties) : this()
		{
			_properties = properties;
		}

		public event CommandEventHandler Click;
		public event QueryCommandUIStateEventHandler QueryUIState;

		private bool _enabled = true;
		private bool _checked;

		/// <summary>
		/// Raised when Enabled or Checked changes, so that the items showing the command follow.
		/// </summary>
		internal event EventHandler StateChanged;

		public NCommandCollection Commands { get; }
		public NCommand Parent { get; internal set; }

		public bool Enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				StateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value)
				{
					return;
				}
				_checked = value;
				StateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public NCommandProperties Properties
		{
			get => _properties ?? (_properties = new NCommandProperties());
			set => _properties = value;
		}

		/// <summary>
		/// The context that the command runs; a command without properties of its own starts from a
		/// copy of the context's, so what is set on the command (its text, image, shortcut) stays
		/// with it.
		/// </summary>
		public NCommandContext Context
		{
			get => _context;
			set
			{
				_context?.Detach(this);
				_context = value;
				_context?.Attach(this);
				if (_properties == null && _context != null)
				{
					_properties = _context.Properties.Copy();
				}
			}
		}

		internal void QueryState() => QueryUIState?.Invoke(this, new QueryCommandUIStateEventArgs(this));

		public void PerformClick()
		{
			if (!Enabled)
			{
				return;
			}
			OnClick(new CommandEventArgs(this));
		}

		protected virtual void OnClick(CommandEventArgs e)
		{
			Click?.Invoke(this, e);
			_context?.Execute(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Context = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A command that hosts a control or an editable text in a toolbar.
	/// </summary>
	public class NControlHostCommand : NCommand
	{
		private string _controlText = string.Empty;

		public event EventHandler ControlTextChanged;

		public Control Control { get; set; }
		public int PrefferedWidth { get; set; } = 100;

		public string ControlText
		{
			get => Control?.Text ?? _controlText;
			set
			{
				_controlText = value ?? string.Empty;
				if (Control != null)
				{
					Control.Text = _controlText;
				}
				ControlTextChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public class NListProperties
	{
		public bool ColumnOnLeft { get; set; } = true;
	}

	public class NComboBoxCommand : NControlHostCommand
	{
		public bool Editable { get; set; } = true;
		public NListProperties ListProperties { get; } = new NListProperties();
		public ComboBox.ObjectCollection Items => HostedComboBox.Items;

		public ComboBox HostedComboBox
		{
			get
			{
				if (!(Control is ComboBox combo))
				{
					combo = new ComboBox { Width = PrefferedWidth };
					combo.SelectedIndexChanged += (sender, args) => PerformClick();
					combo.KeyDown += (sender, args) =>
					{
						if (args.KeyCode == Keys.Enter)
						{
							PerformClick();
						}
					};
					Control = combo;
				}
				combo.DropDownStyle = Editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
				return combo;
			}
		}
	}

	/// <summary>
	/// A context menu of commands, shown as a WinForms context menu strip named "NContextMenu".
	/// Show returns when the menu has closed, after the command chosen on it has run.
	/// </summary>
	public class NContextMenu : IDisposable
	{
		public NCommandCollection Commands { get; } = new NCommandCollection();

		public void Show(object owner, Point screenPoint) => Show(screenPoint);

		public void Show(Point screenPoint)
		{
			using (var strip = new ContextMenuStrip { Name = nameof(NContextMenu) })
			{
				var closed = false;
				strip.Closed += (sender, args) => closed = true;
				CommandMenu.Fill(strip.Items, Commands);
				// A control that opens the menu from its mouse up still holds the mouse, which Mono lets
				// go only after the handler has returned: held, it would take the presses on the menu.
				foreach (Form form in Application.OpenForms)
				{
					ReleaseMouse(form);
				}
				strip.Show(screenPoint);
				var closer = new MenuCloser(strip);
				Application.AddMessageFilter(closer);
				try
				{
					// A clicked item closes the menu and then raises its Click in the same message.
					while (!closed && strip.Visible)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(10);
					}
				}
				finally
				{
					Application.RemoveMessageFilter(closer);
				}
			}
		}

		private static void ReleaseMouse(Control control)
		{
			control.Capture = false;
			foreach (Control child in control.Controls)
			{
				ReleaseMouse(child);
			}
		}

		/// <summary>
		/// While the menu shows, hands the keys to the menu, or to its submenu that is open, and closes
		/// the menu on a press outside it and its submenus, which then goes on to the control under it,
		/// as Mono's own loop does for a menu but Application.DoEvents does not.
		/// </summary>
		private sealed class MenuCloser : IMessageFilter
		{
			private const int KeyDown = 0x100;
			private const int LeftButtonDown = 0x201;
			private const int RightButtonDown = 0x204;
			private const int MiddleButtonDown = 0x207;

			private readonly ToolStripDropDown _menu;

			public MenuCloser(ToolStripDropDown menu) => _menu = menu;

			public bool PreFilterMessage(ref Message m)
			{
				if (!_menu.Visible)
				{
					return false;
				}
				if (m.Msg == KeyDown)
				{
					Press(m);
					return true;
				}
				if ((m.Msg == LeftButtonDown || m.Msg == RightButtonDown || m.Msg == MiddleButtonDown) && !(Control.FromHandle(m.HWnd) is ToolStripDropDown))
				{
					var escape = Message.Create(IntPtr.Zero, KeyDown, (IntPtr)Keys.Escape, IntPtr.Zero);
					while (_menu.Visible && Press(escape))
					{
					}
				}
				return false;
			}

			/// <summary>
			/// Hands the key to the menu, or to its submenu that is open, which moves, opens or runs its
			/// items on it and dismisses itself on Escape, which also frees the keyboard that it holds;
			/// whether the key was taken.
			/// </summary>
			private bool Press(Message key)
			{
				var menu = _menu;
				ToolStripDropDownItem open;
				while ((open = menu.Items.OfType<ToolStripDropDownItem>().FirstOrDefault(item => item.HasDropDownItems && item.DropDown.Visible)) != null)
				{
					menu = open.DropDown;
				}
				key.HWnd = menu.Handle;
				return menu.PreProcessControlMessage(ref key) == PreProcessControlState.MessageProcessed;
			}
		}

		public void Dispose()
		{
		}
	}

	internal static class CommandMenu
	{
		/// <summary>
		/// Keeps the menu of the item open when the item is clicked.
		/// </summary>
		private static void KeepOpen(ToolStripItem item)
		{
			if (!(item.Owner is ToolStripDropDown menu))
			{
				return;
			}
			ToolStripDropDownClosingEventHandler handler = null;
			handler = (sender, args) =>
			{
				menu.Closing -= handler;
				args.Cancel = args.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
			};
			menu.Closing += handler;
		}

		internal static void Fill(ToolStripItemCollection items, IEnumerable<NCommand> commands)
		{
			foreach (var command in commands)
			{
				command.QueryState();
				if (!command.Properties.Visible)
				{
					continue;
				}
				if (command.Properties.BeginGroup && items.Count > 0)
				{
					items.Add(new ToolStripSeparator());
				}
				var item = new ToolStripMenuItem(command.Properties.Text, command.Properties.GetImage())
				{
					Enabled = command.Enabled,
					Checked = command.Checked,
					ToolTipText = command.Properties.TooltipText
				};
				if (command.Commands.Count > 0)
				{
					item.DropDownOpening += (sender, args) =>
					{
						item.DropDownItems.Clear();
						Fill(item.DropDownItems, command.Commands);
					};
					item.DropDownItems.Add(new ToolStripMenuItem());
				}
				else
				{
					var target = command;
					item.Click += (sender, args) => target.PerformClick();
					if (!command.Properties.CloseMenuOnClick)
					{
						item.MouseDown += (sender, args) => KeepOpen(item);
					}
				}
				items.Add(item);
			}
		}
	}
}
