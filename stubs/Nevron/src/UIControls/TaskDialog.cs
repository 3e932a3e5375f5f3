// Stands in for Nevron.UI.WinForm.Controls.NTaskDialog: a dialog with a content text and image,
// a footer, a verification check box and the caller's buttons; Show gives the id of the button
// that closed it.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.GraphicsCore;

namespace Nevron.UI.WinForm.Controls
{
	[Flags]
	public enum TaskDialogButtons
	{
		None = 0,
		OK = 1,
		Yes = 2,
		No = 4,
		Cancel = 8,
		Retry = 16
	}

	public enum TaskDialogDisplayPosition
	{
		CenterScreen,
		CenterParent
	}

	public class NTaskDialog : Form
	{
		private readonly NRichTextLabel _content = new NRichTextLabel { Dock = DockStyle.Fill, AutoSize = false };
		private readonly NRichTextLabel _footer = new NRichTextLabel { Dock = DockStyle.Bottom, AutoSize = true };
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
		private int _result;

		public NTaskDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			Padding = new Padding(8);
			Verification.Dock = DockStyle.Bottom;
			Controls.Add(_content);
			Controls.Add(_footer);
			Controls.Add(Verification);
			Controls.Add(_buttons);
		}

		public string Title
		{
			get => Text;
			set => Text = value;
		}

		public NRichTextLabelItem Content => _content.Item;
		public NRichTextLabelItem Footer => _footer.Item;
		public NCheckBox Verification { get; } = new NCheckBox { AutoSize = true };
		public int PreferredWidth { get; set; } = 360;
		public NPushButtonElement[] UserButtons { get; set; } = new NPushButtonElement[0];
		public int DefaultButtonId { get; set; }
		public TaskDialogDisplayPosition DisplayPosition { get; set; }

		/// <summary>
		/// Shows the dialog modally and gives the id of the button pressed, 0 when it was closed
		/// otherwise.
		/// </summary>
		public int Show(IWin32Window owner, NRectangle bounds)
		{
			_result = 0;
			_buttons.Controls.Clear();
			foreach (var element in UserButtons.Where(b => b != null).Reverse())
			{
				var id = element.Id;
				var button = new Button { Text = element.Text, AutoSize = true, Tag = element.Tag };
				button.Click += (sender, args) =>
				{
					_result = id;
					Close();
				};
				_buttons.Controls.Add(button);
				if (id == DefaultButtonId)
				{
					AcceptButton = button;
				}
			}
			_content.ImageAlign = ContentAlignment.TopLeft;
			_content.Padding = new Padding(_content.Image == null ? 0 : Content.ImageSize.Width + Content.ImageTextSpacing, 0, 0, 0);
			_footer.Visible = !string.IsNullOrEmpty(Footer.Text);
			Verification.Visible = !string.IsNullOrEmpty(Verification.Text);
			Width = Math.Max(PreferredWidth, bounds.Width);
			Height = Math.Max(bounds.Height, 160);
			StartPosition = DisplayPosition == TaskDialogDisplayPosition.CenterParent && owner != null ?
				FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			ShowDialog(owner);
			return _result;
		}
	}
}
