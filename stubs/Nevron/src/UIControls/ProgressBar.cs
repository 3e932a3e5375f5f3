// Stands in for Nevron.UI.WinForm.Controls.NProgressBar: a control that paints Value between
// Minimum and Maximum of its Properties, or a running band in marquee style, with a text, a
// border and a palette.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public enum ProgressBarStyle
	{
		Continuous,
		Marquee
	}

	public class NProgressBarProperties : INotifyPropertyChanged
	{
		private ProgressBarStyle _style;
		private int _value;
		private int _minimum;
		private int _maximum = 100;
		private string _text = string.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		public int Value
		{
			get => _value;
			set => Set(ref _value, value, nameof(Value));
		}

		public int Minimum
		{
			get => _minimum;
			set => Set(ref _minimum, value, nameof(Minimum));
		}

		public int Maximum
		{
			get => _maximum;
			set => Set(ref _maximum, value, nameof(Maximum));
		}

		public string Text
		{
			get => _text;
			set => Set(ref _text, value ?? string.Empty, nameof(Text));
		}

		public bool ShowText { get; set; }

		/// <summary>
		/// Continuous fills up to the value; Marquee runs a band across the bar whatever the value.
		/// </summary>
		public ProgressBarStyle Style
		{
			get => _style;
			set => Set(ref _style, value, nameof(Style));
		}

		private void Set<T>(ref T field, T value, string name)
		{
			if (Equals(field, value))
			{
				return;
			}
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	public class NProgressBarRenderInfo
	{
		public BorderStyle3D BorderStyle { get; set; } = BorderStyle3D.Single;
		public Color BaseBorderColor { get; set; } = SystemColors.ActiveBorder;
		public Rectangle Bounds { get; set; }
	}

	public class NProgressBarRenderer
	{
		public StringFormat StringFormat { get; } = new StringFormat
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Center
		};

		public void DrawBorder(Graphics graphics, NProgressBarRenderInfo info)
		{
			if (info.BorderStyle == BorderStyle3D.None)
			{
				return;
			}
			var bounds = info.Bounds;
			using (var pen = new Pen(info.BaseBorderColor))
			{
				graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
		}
	}

	public class NProgressBar : Control
	{
		private readonly Timer _marquee = new Timer { Interval = 30 };
		private int _marqueeOffset;

		public NProgressBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			Properties.PropertyChanged += OnPropertiesPropertyChanged;
			Properties.PropertyChanged += (sender, args) => _marquee.Enabled = Properties.Style == ProgressBarStyle.Marquee;
			_marquee.Tick += (sender, args) =>
			{
				_marqueeOffset = (_marqueeOffset + Math.Max(1, ClientSize.Width / 50)) % Math.Max(1, ClientSize.Width + ClientSize.Width / 5);
				Invalidate();
			};
			Disposed += (sender, args) => _marquee.Dispose();
		}

		protected override Size DefaultSize => new Size(100, 23);

		public NProgressBarProperties Properties { get; } = new NProgressBarProperties();
		public NPalette Palette { get; set; } = new NPalette();
		public NBorder Border { get; } = new NBorder();
		public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
		public NProgressBarRenderer Renderer { get; } = new NProgressBarRenderer();

		protected virtual void OnPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateProgress();
		}

		protected void UpdateProgress()
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DoPaint(e);
		}

		protected virtual void DoPaint(PaintEventArgs e)
		{
			var client = ClientRectangle;
			var range = Properties.Maximum - Properties.Minimum;
			var share = range <= 0 ? 0 : (Properties.Value - Properties.Minimum) / (double)range;
			var fill = Properties.Style == ProgressBarStyle.Marquee ?
				new Rectangle(_marqueeOffset - client.Width / 5, 0, client.Width / 5, client.Height) :
				new Rectangle(0, 0, (int)(client.Width * Math.Max(0, Math.Min(1, share))), client.Height);
			using (var back = new SolidBrush(Palette.Window))
			using (var bar = new SolidBrush(Palette.HighlightDark))
			using (var text = new SolidBrush(Palette.ControlText))
			{
				e.Graphics.FillRectangle(back, client);
				e.Graphics.FillRectangle(bar, fill);
				if (Properties.ShowText)
				{
					e.Graphics.DrawString(Properties.Text, Font, text, client, Renderer.StringFormat);
				}
			}
			Renderer.DrawBorder(e.Graphics, new NProgressBarRenderInfo { BorderStyle = Border.Style, Bounds = client });
		}
	}
}
