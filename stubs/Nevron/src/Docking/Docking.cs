// Stands in for Nevron.UI.WinForm.Docking: a dock manager that lays its zones, panels and
// document tabs out plainly inside the form (zones split their children side by side or one
// above another, documents are tab pages).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Nevron.UI.WinForm.Controls
{
	public class DocumentEventArgs : EventArgs
	{
		public DocumentEventArgs(NUIDocument document)
		{
			Document = document;
		}

		public NUIDocument Document { get; }
	}

	public class DocumentCancelEventArgs : CancelEventArgs
	{
		public DocumentCancelEventArgs(NUIDocument document)
		{
			Document = document;
		}

		public NUIDocument Document { get; }
	}

	public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);
	public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

	/// <summary>
	/// A document tab of the dock manager; its client fills the tab.
	/// </summary>
	public class NUIDocument : TabPage
	{
		private Control _client;

		public NUIDocument()
		{
		}

		public NUIDocument(string text) : base(text)
		{
		}

		public NUIDocument(string text, Control client) : base(text)
		{
			Client = client;
		}

		public Control Client
		{
			get => _client;
			set
			{
				if (_client != null)
				{
					Controls.Remove(_client);
				}
				_client = value;
				if (_client != null)
				{
					_client.Dock = DockStyle.Fill;
					Controls.Add(_client);
				}
			}
		}

		/// <summary>
		/// The tooltip of the tab.
		/// </summary>
		public string TooltipText
		{
			get => ToolTipText;
			set => ToolTipText = value;
		}
	}
}

namespace Nevron.UI.WinForm.Docking
{
	public enum DockState
	{
		Docking,
		Docked,
		Floating,
		AutoHide,
		Hidden
	}

	public enum AutoHideLocation
	{
		Left,
		Top,
		Right,
		Bottom
	}

	[Flags]
	public enum DocumentStripButtons
	{
		None = 0,
		Close = 1,
		NavigateLeft = 2,
		NavigateRight = 4,
		VSNavigation = 8,
		VS2005Options = 16
	}

	public class PanelEventArgs : EventArgs
	{
	}

	public class PanelCancelEventArgs : CancelEventArgs
	{
	}

	public delegate void PanelEventHandler(object sender, PanelEventArgs e);
	public delegate void PanelCancelEventHandler(object sender, PanelCancelEventArgs e);

	public interface INDockZone
	{
		Orientation Orientation { get; set; }
		void AddChild(Control child);
	}

	/// <summary>
	/// A panel of a dock manager, docked beside a zone or a control, hidden aside, floated or
	/// closed.
	/// </summary>
	public interface INDockingPanel : IDisposable
	{
		bool Visible { get; set; }
		void PerformDock(Control target, DockStyle dockStyle);
		void AutoHide(AutoHideLocation location);
		void Display();
		void Activate();
		void Close();
	}

	public class NSizeInfo
	{
		public Size PrefferedSize { get; set; } = new Size(200, 200);
	}

	public class NDockedState
	{
		public bool StateSaved { get; set; }
	}

	public class NDragInfo
	{
		public Rectangle DragBounds { get; internal set; }
	}

	public class NDocumentStyle
	{
		public DocumentStripButtons StripButtons { get; set; }
	}

	/// <summary>
	/// A zone: its children split its area side by side (horizontal) or one above another.
	/// </summary>
	public class NDockZone : Panel, INDockZone
	{
		public NDockZone()
		{
		}

		public NDockZone(Orientation orientation)
		{
			Orientation = orientation;
		}

		private Orientation _orientation;
		private readonly List<Control> _added = new List<Control>();

		/// <summary>
		/// The children are laid out again along the orientation given after them.
		/// </summary>
		public Orientation Orientation
		{
			get => _orientation;
			set
			{
				_orientation = value;
				Arrange();
			}
		}

		public int Index { get; set; }
		public NSizeInfo SizeInfo { get; } = new NSizeInfo();

		public void AddChild(Control child)
		{
			Controls.Add(child);
			_added.Add(child);
			Arrange();
		}

		internal void Arrange()
		{
			// In the order the children were added: a filling child is brought to the front.
			var children = Controls.Cast<Control>().Where(c => c.Visible || !IsHandleCreated)
				.OrderBy(c => _added.IndexOf(c) < 0 ? int.MaxValue : _added.IndexOf(c)).ToList();
			for (var i = 0; i < children.Count; i++)
			{
				var child = children[i];
				var size = (child as NDockZone)?.SizeInfo.PrefferedSize ?? (child as NDockingPanel)?.SizeInfo.PrefferedSize ?? child.Size;
				if (i == 0 && children.Count > 1 && !(child is TabControl))
				{
					child.Dock = Orientation == Orientation.Horizontal ? DockStyle.Left : DockStyle.Top;
					child.Size = size;
				}
				else if (child is TabControl || i == children.Count - 1 && !children.OfType<TabControl>().Any())
				{
					child.Dock = DockStyle.Fill;
				}
				else
				{
					child.Dock = Orientation == Orientation.Horizontal ? DockStyle.Right : DockStyle.Bottom;
					child.Size = size;
				}
			}
			foreach (var fill in children.Where(c => c.Dock == DockStyle.Fill))
			{
				fill.BringToFront();
			}
		}
	}

	public class NDockingPanelHost : NDockZone
	{
		public NDockingPanelHost()
		{
		}

		public NDockingPanelHost(Orientation orientation) : base(orientation)
		{
		}
	}

	public class NDockContainer
	{
		public NDockZone RootZone { get; } = new NDockZone { Dock = DockStyle.Fill };
	}

	/// <summary>
	/// A panel in a zone; floated it moves into a tool window of its own.
	/// </summary>
	public class NDockingPanel : Panel, INDockingPanel
	{
		private Form _floatingForm;
		private Control _dockedParent;

		public event PanelCancelEventHandler BeforeFloat;
		public event PanelEventHandler AfterFloat;

		/// <summary>
		/// Raised when the panel is closed.
		/// </summary>
		public event PanelEventHandler Closed;

		public string Key { get; set; }
		public NSizeInfo SizeInfo { get; set; } = new NSizeInfo();
		public Size FloatingSize { get; set; } = new Size(300, 300);
		public DockState DockState { get; private set; } = DockState.Docked;
		public DockState PrefferedState { get; set; }
		public NDockedState DockedState { get; } = new NDockedState();
		public NDragInfo DragInfo { get; } = new NDragInfo();
		internal NDockManager Manager { get; set; }

		public void Activate()
		{
			Visible = true;
			if (_floatingForm != null)
			{
				_floatingForm.Activate();
			}
			Focus();
		}

		/// <summary>
		/// Docks the panel on the given side inside a zone, or beside any other control in the
		/// control's parent.
		/// </summary>
		public void PerformDock(Control target, DockStyle dockStyle)
		{
			CloseFloatingForm();
			var zone = target as NDockZone ?? target.Parent ?? target;
			zone.Controls.Add(this);
			Dock = dockStyle;
			zone.Controls.SetChildIndex(this, zone.Controls.Count - 1);
			DockState = DockState.Docked;
			Visible = true;
		}

		/// <summary>
		/// Shows the panel again where it was.
		/// </summary>
		public void Display()
		{
			if (DockState == DockState.Hidden || DockState == DockState.AutoHide)
			{
				DockState = _floatingForm != null ? DockState.Floating : DockState.Docked;
			}
			Visible = Parent != null;
			_floatingForm?.Show(Manager?.Form);
		}

		public void Float()
		{
			var before = new PanelCancelEventArgs();
			BeforeFloat?.Invoke(this, before);
			if (before.Cancel)
			{
				return;
			}
			_dockedParent = Parent;
			DockedState.StateSaved = _dockedParent != null;
			_floatingForm = new Form
			{
				Text = Text,
				FormBorderStyle = FormBorderStyle.SizableToolWindow,
				ShowInTaskbar = false,
				Size = FloatingSize
			};
			DragInfo.DragBounds = _floatingForm.Bounds;
			Dock = DockStyle.Fill;
			_floatingForm.Controls.Add(this);
			// The form is let go after its closing: Mono's close button still repaints its frame then.
			_floatingForm.FormClosing += (sender, args) =>
			{
				args.Cancel = true;
				BeginInvoke(new Action(Close));
			};
			DockState = DockState.Floating;
			// The window goes with the main window that the panel was docked in.
			var mainWindow = _dockedParent?.FindForm();
			if (mainWindow != null)
			{
				mainWindow.FormClosed += (sender, args) => CloseFloatingForm();
			}
			_floatingForm.Show(Manager?.Form);
			AfterFloat?.Invoke(this, new PanelEventArgs());
		}

		public void AutoHide(AutoHideLocation location)
		{
			DockState = DockState.AutoHide;
			Visible = false;
		}

		public void Close()
		{
			Visible = false;
			DockState = DockState.Hidden;
			CloseFloatingForm();
			Closed?.Invoke(this, new PanelEventArgs());
		}

		private void CloseFloatingForm()
		{
			if (_floatingForm == null)
			{
				return;
			}
			var form = _floatingForm;
			_floatingForm = null;
			form.Controls.Remove(this);
			_dockedParent?.Controls.Add(this);
			form.Dispose();
		}
	}

	/// <summary>
	/// The document tabs of a dock manager.
	/// </summary>
	public class NDocumentManager
	{
		private int _suspended;

		public NDocumentManager()
		{
			DocumentViewHost.SelectedIndexChanged += (sender, args) =>
			{
				if (_suspended == 0)
				{
					ActiveDocumentChanged?.Invoke(this, new DocumentEventArgs(ActiveDocument));
				}
			};
		}

		public event DocumentEventHandler ActiveDocumentChanged;
		public event DocumentCancelEventHandler DocumentClosing;
		public event DocumentEventHandler DocumentClosed;

		public TabControl DocumentViewHost { get; } = new TabControl { Dock = DockStyle.Fill };
		public NUIDocument[] Documents => DocumentViewHost.TabPages.OfType<NUIDocument>().ToArray();

		public NUIDocument ActiveDocument
		{
			// Mono's tab control may keep the index of a tab that was removed last.
			get => DocumentViewHost.SelectedIndex < DocumentViewHost.TabCount ? DocumentViewHost.SelectedTab as NUIDocument : null;
			set => DocumentViewHost.SelectedTab = value;
		}

		public void AddDocument(NUIDocument document)
		{
			DocumentViewHost.TabPages.Add(document);
			DocumentViewHost.SelectedTab = document;
		}

		public bool RemoveDocument(NUIDocument document)
		{
			var closing = new DocumentCancelEventArgs(document);
			if (_suspended == 0)
			{
				DocumentClosing?.Invoke(this, closing);
			}
			if (closing.Cancel)
			{
				return false;
			}
			// Mono's tab control fails to move the focus out of a page that goes, so it moves first.
			if (DocumentViewHost.GetContainerControl() is ContainerControl container && document.Contains(container.ActiveControl))
			{
				container.ActiveControl = DocumentViewHost;
			}
			DocumentViewHost.TabPages.Remove(document);
			if (_suspended == 0)
			{
				DocumentClosed?.Invoke(this, new DocumentEventArgs(document));
			}
			return true;
		}

		/// <summary>
		/// Closes the active document, as its close button does.
		/// </summary>
		public bool CloseActiveDocument() => ActiveDocument != null && RemoveDocument(ActiveDocument);

		public void SuspendEvents() => _suspended++;

		public void ResumeEvents()
		{
			if (_suspended > 0)
			{
				_suspended--;
			}
		}
	}

	public class NDockManager : Component, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private Form _form;
		private readonly List<NDockingPanel> _panels = new List<NDockingPanel>();

		public NDockManager()
		{
		}

		public NDockManager(IContainer container)
		{
			container?.Add(this);
		}

		public NDocumentManager DocumentManager { get; } = new NDocumentManager();
		public NDockContainer RootContainer { get; } = new NDockContainer();
		public NDocumentStyle DocumentStyle { get; } = new NDocumentStyle();
		public NPalette Palette { get; set; } = new NPalette();
		public int RootContainerZIndex { get; set; }
		public int UndockToleranceSize { get; set; }

		public Form Form
		{
			get => _form;
			set
			{
				_form = value;
				if (_form != null && !_form.Controls.Contains(RootContainer.RootZone))
				{
					_form.Controls.Add(RootContainer.RootZone);
					RootContainer.RootZone.BringToFront();
				}
			}
		}

		public void RegisterDockPanel(NDockingPanel panel)
		{
			panel.Manager = this;
			_panels.Add(panel);
		}

		public void UnregisterDockPanel(INDockingPanel panel)
		{
			if (panel is NDockingPanel dockingPanel)
			{
				_panels.Remove(dockingPanel);
				dockingPanel.Parent?.Controls.Remove(dockingPanel);
			}
		}

		/// <summary>
		/// The registered panel of the key, or null.
		/// </summary>
		public NDockingPanel GetPanelByKey(string key) => _panels.FirstOrDefault(panel => panel.Key == key);

		/// <summary>
		/// Layout changes between the start and the end of a batch are laid out once, at its end.
		/// </summary>
		public void StartBatchOperation() => SuspendPainting();

		public void EndBatchOperation() => ResumePainting(true);

		public void SuspendPainting() => RootContainer.RootZone.SuspendLayout();

		public void ResumePainting(bool refresh)
		{
			RootContainer.RootZone.ResumeLayout(refresh);
			if (refresh)
			{
				RootContainer.RootZone.Invalidate(true);
			}
		}

		/// <summary>
		/// Lays every zone out again from its preferred sizes.
		/// </summary>
		public void ResetLayout()
		{
			foreach (var zone in new[] { RootContainer.RootZone }.Concat(Zones(RootContainer.RootZone)))
			{
				zone.Arrange();
			}
		}

		private static IEnumerable<NDockZone> Zones(Control control) =>
			control.Controls.OfType<NDockZone>().SelectMany(zone => new[] { zone }.Concat(Zones(zone)));
	}
}
