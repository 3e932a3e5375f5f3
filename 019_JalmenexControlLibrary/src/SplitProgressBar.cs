/*
 * A Nevron progress bar that paints its own background and fill, either as a solid bar sized by
 * Value over Maximum or as a gradient band that a timer slides across. DoPaint fills the cached
 * _progressRectangle, which resizes, Value changes, marquee start and stop, and timer ticks
 * recompute before calling UpdateProgress. MarqueePercent and IsMarqueePercent throw while the
 * timer runs, so set them before StartMarquee or after StopMarquee.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ControlLibrary
{
	public sealed class SplitProgressBar: NProgressBar
	{
		/// <summary>
		/// Fraction of the client width the band moves per tick; at width 400 the step is (int)(400
		/// * 0.0125 + .5) = 5 pixels per 18 ms tick.
		/// </summary>
		internal const double StepAnimationRatio = 0.0125;
		private Color _backgroundColor;
		private bool _isMarquee;
		private Rectangle _progressRectangle;
		private readonly Timer _timer;
		private Color _progressColor;
		private int _marqueeWidth = 100;
		private bool _isMarqueePercent = true;
		private int _marqueePercent = 40;
		/// <summary>
		/// Pixels per tick, recomputed from the width on start and on resize.
		/// </summary>
		private int _stepAnimation;

		public int MarqueePercent
		{
			get
			{
				return _marqueePercent;
			}

			set
			{
				if(_timer.Enabled)
				{
					throw new InvalidOperationException(global::Jalmenex.ControlLibrary.Properties.Resources.ShouldHaltMarquee);
				}

				_marqueePercent = value;
			}
		}

		public bool IsMarqueePercent
		{
			get
			{
				return _isMarqueePercent;
			}

			set
			{
				if(_timer.Enabled)
				{
					throw new InvalidOperationException(global::Jalmenex.ControlLibrary.Properties.Resources.ShouldHaltMarquee);
				}

				_isMarqueePercent = value;
			}
		}

		public int MarqueeWidth
		{
			get
			{
				return _marqueeWidth;
			}

			set
			{
				if(_marqueeWidth == value)
				{
					return;
				}
				_marqueeWidth = value;
				// Setting the width moves the band back to the left edge; when IsMarqueePercent is
				// true, the next resize or StartMarquee replaces this width.
				_progressRectangle = CalculateMarqueeProgressRectangle(value, ClientRectangle.Height);
				UpdateProgress();
			}
		}

		public Color ProgressColor
		{
			get
			{
				// An unset colour falls back to the palette highlight, which is also what Reset
				// restores.
				return _progressColor == default(Color) ?
					Palette.HighlightDark : _progressColor;
			}

			set
			{
				_progressColor = value;
				Refresh();
			}
		}

		public bool IsMarqueeStyle
		{
			get
			{
				return _isMarquee;
			}

			set
			{
				if(_isMarquee == value)
				{
					return;
				}

				_isMarquee = value;
				// Turning the style off stops a running marquee, but turning it on does not start
				// one; StartMarquee does that.
				if(!value && _timer.Enabled)
				{
					StopMarquee();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}

			set
			{
				_backgroundColor = value;
				Refresh();
			}
		}

		public SplitProgressBar()
		{
			_timer = new Timer
			{
				Interval = 18
			};

			_timer.Tick += OnTimerTick;
			// The control owns the timer, so it is disposed with the control.
			Disposed += (e, f) =>
			{
				_timer.Dispose();
			};
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			if(_isMarquee)
			{
				if(_isMarqueePercent)
				{
					// The band keeps its share of the width, so 40 percent of 300 pixels gives
					// 120.
					_marqueeWidth = CalculateMarqueeWidthAsPercent();
				}

				_stepAnimation = CalculateProgressAnimationStep();
				_progressRectangle = CalculateMarqueeProgressRectangle(_marqueeWidth, ClientRectangle.Height);
			}
			else
			{
				_progressRectangle = CalculateProgressRectangle();
			}

			UpdateProgress();
		}

		protected override void OnPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// In marquee mode Value changes are dropped and the base handler is skipped, so only
			// the timer moves the band.
			if(_isMarquee)
			{
				return;
			}
			if(string.Equals(e.PropertyName, "Value"))
			{
				_progressRectangle = CalculateProgressRectangle();
			}

			base.OnPropertiesPropertyChanged(sender, e);
		}

		private int CalculateMarqueeWidthAsPercent()
		{
			// Rounds to the nearest pixel: 250 * 40 / 100 = 100.
			return (int)((ClientRectangle.Width * _marqueePercent) / 100D + .5);
		}

		private static Rectangle CalculateMarqueeProgressRectangle(int marqueeWidth, int height)
		{
			return new Rectangle(0, 0, marqueeWidth, height);
		}

		private Rectangle CalculateProgressRectangle()
		{
			var client = ClientRectangle;
			var properties = Properties;
			// Rounds the filled share of the width: Value 30 of Maximum 100 at width 250 gives
			// 75.5, cast to 75.
			return new Rectangle(0, 0, (int)((client.Width * properties.Value) / (double)properties.Maximum + .5), client.Height);
		}

		private int CalculateProgressAnimationStep()
		{
			return (int)(ClientRectangle.Width * StepAnimationRatio + .5);
		}

		protected override void DoPaint(PaintEventArgs e)
		{
			var client = ClientRectangle;
			var progressColor = ProgressColor;
			var backBrush = new SolidBrush(_backgroundColor);

			// Both brushes are built on each paint and released in the finally block.
			Brush progressBrush = _isMarquee ? CreateMarqueeProgressBrush(progressColor) :
				new SolidBrush(progressColor);

			try
			{
				e.Graphics.FillRectangle(backBrush, client);
				e.Graphics.FillRectangle(progressBrush, _progressRectangle);
			}
			finally
			{
				backBrush.Dispose();
				progressBrush.Dispose();
			}
		}

		private Brush CreateMarqueeProgressBrush(Color progressColor)
		{
			var client = ClientRectangle;
			// The gradient runs from the band's current left edge across its width, so it moves
			// with the rectangle and fades from background to progress colour and back, solid
			// between 40 and 60 percent.
			var brush = new LinearGradientBrush(new Point(_progressRectangle.Left, client.Height),
				new Point(_progressRectangle.Left + _marqueeWidth, client.Height),
				_backgroundColor,
				progressColor);

			var blend = new ColorBlend()
			{
				Positions = new float[4],
			};
			blend.Positions = new float[] { .0f, .4f, .6f, 1f };
			blend.Colors = new Color[] { _backgroundColor, progressColor, progressColor, _backgroundColor };
			brush.InterpolationColors = blend;
			return brush;
		}

		public void StartMarquee()
		{
			if(_isMarqueePercent)
			{
				_marqueeWidth = CalculateMarqueeWidthAsPercent();
			}

			_progressRectangle = CalculateMarqueeProgressRectangle(_marqueeWidth, ClientRectangle.Height);
			_stepAnimation = CalculateProgressAnimationStep();
			UpdateProgress();
			_timer.Start();
		}

		private void OnTimerTick(object sender, EventArgs eventArgs)
		{
			_progressRectangle.Offset(_stepAnimation, 0);
			// Once the left edge passes the right side, the band restarts fully hidden at minus
			// its width and slides back in from the left.
			if(_progressRectangle.Left > ClientRectangle.Right)
			{
				_progressRectangle = new Rectangle(-_marqueeWidth, 0, _marqueeWidth, ClientRectangle.Height);
			}

			UpdateProgress();
		}

		public void StopMarquee()
		{
			_timer.Stop();
			// Value is reset to 0, so the solid fill computed next has zero width.
			Properties.Value = 0;
			_progressRectangle = CalculateProgressRectangle();
			UpdateProgress();
		}

		public void Reset()
		{
			_progressColor = default(Color);
			// Clears colour and value only; a running marquee keeps going.
			Properties.Value = 0;
		}
	}
}
