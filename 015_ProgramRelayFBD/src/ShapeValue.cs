namespace ProgramRelayFBD
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Forms;
	using Nevron;
	using Nevron.Diagram;
	using Nevron.Diagram.WinForm;
	using Nevron.GraphicsCore;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.General;
	using Jalmenex.ProgrammableRelay;
	using ProgramRelayFBD.Models;

	/// <summary>
	/// Фигура для отображения значений из ПР.
	/// </summary>
	public sealed class ShapeValue : NRectangleShape
	{
		/// <summary>
		/// Тип отображаемого значения.
		/// </summary>
		private readonly VariableType _typeValue;

		/// <summary>
		/// Текущее значение.
		/// </summary>
		private byte[] _curValue;

		/// <summary>
		/// Вызов межпотоковой операции.
		/// </summary>
		private MethodInvoker _updateValue;

		/// <summary>Выравнивание</summary>
		private HorizontalAlignment _alignmentValue = HorizontalAlignment.Right;

		/// <summary>Id source element</summary>
		private Guid _elementId;

		/// <summary>Id source element</summary>
		internal Guid ElementId
		{
			get { return this._elementId; }
			set { this._elementId = value; }
		}

		/// <summary>
		/// Выравнивание.
		/// </summary>
		internal HorizontalAlignment AlignmentValue
		{
			get { return _alignmentValue; }
			set { _alignmentValue = value; }
		}

		/// <summary>
		/// Тип значения.
		/// </summary>
		internal VariableType TypeValue
		{
			get { return this._typeValue; }
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ShapeValue()
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rect">bounds.</param>
		/// <param name="textColor">text color.</param>
		/// <param name="typeValue">value type.</param>
		/// <param name="formatValue">format.</param>
		public ShapeValue(NRectangleF rect, Color textColor, VariableType typeValue, FormatValue formatValue)
			: base(rect)
		{
			this._typeValue = typeValue;
			this.Style = new NStyle
			{
				TextStyle = new NTextStyle(ElementBlock.FontValue, textColor)
				{
					StringFormatStyle =
					{
						HorzAlign = HorzAlign.Left,
						VertAlign = VertAlign.Bottom
					}
				},
				StrokeStyle = NativeMethods.StrokeEmpty
			};
			this.UpdateFormatValue(formatValue);
		}

		/// <summary>
		/// Обновление формата значения.
		/// </summary>
		/// <param name="formatValue">newFormat.</param>
		internal void UpdateFormatValue(FormatValue formatValue)
		{
			// The float path depends only on the type; for other types the format picks the
			// converter. A format other than Unsigned or Hex leaves the previous converter in
			// place, or none.
			switch (this._typeValue)
			{
				case VariableType.RealNot128Byte:
					this._updateValue = this.UpdateValueAsFloat;
					break;
				default:
					switch (formatValue)
					{
						case FormatValue.Unsigned:
							this._updateValue = this.UpdateValueAsUint;
							break;
						case FormatValue.Hex:
							this._updateValue = this.UpdateValueAsHex;
							break;
					}

					break;
			}
		}

		/// <summary>
		/// Получить текущее значение.
		/// </summary>
		/// <returns>значения.</returns>
		internal IEnumerable<byte> GetCurrentValue()
		{
			return this._curValue;
		}

		/// <summary>
		/// Обновление значения , без записи в ПР.
		/// </summary>
		internal void UpdateValue()
		{
			if (this._curValue == null || this._updateValue == null)
			{
				return;
			}

			this._updateValue();
		}

		/// <summary>
		///  Обновится как Float.
		/// </summary>
		private void UpdateValueAsFloat()
		{
			// Reads the first four bytes, so the value must hold at least four or BitConverter
			// throws.
			this.SetNewText(NativeMethods.FormatFloat(BitConverter.ToSingle(this._curValue, 0)));
		}

		/// <summary>
		/// Обновится как шеснадцатеричное.
		/// </summary>
		private void UpdateValueAsHex()
		{
			this.SetNewText(
				"0x" + BitConverter.ToUInt32(this._curValue.ComplementBytes(4).ToArray(), 0).ToString("X2", NumberFormatInfo.CurrentInfo));
		}

		/// <summary>
		/// Обновить как беззнаковое.
		/// </summary>
		private void UpdateValueAsUint()
		{
			this.SetNewText(
				BitConverter.ToUInt32(this._curValue.ComplementBytes(4).ToArray(), 0).ToString(NumberFormatInfo.CurrentInfo));
		}

		/// <summary>
		/// Установка текущего значения, на фигуре с записью в устройство.
		/// </summary>
		/// <param name="value">new value.</param>
		internal void SetNewValue(byte[] value)
		{
			// With no view or no simulator service attached, the value is ignored and the
			// background is not changed.
			SimulatorService service = this.GetDrawingView()?.GetSimulatorService();
			if (service == null)
			{
				return;
			}

			// An equal value only marks the shape unmodified; text and stored bytes stay as they
			// are.
			if (this._curValue != null && this._curValue.SequenceEqual(value))
			{
				service.SetShapeBackgroundAsUnmodified(this);
				return;
			}

			service.SetShapeBackgroundAsModified(this);
			// The array is stored by reference, so the caller must not reuse it for later reads.
			this._curValue = value;
			this.UpdateValue();
		}

		/// <summary>
		/// Установка нового текста.
		/// </summary>
		/// <param name="text">текст.</param>
		internal void SetNewText(string text)
		{
			// Same text skips the measuring and resizing, which would otherwise run on every
			// refresh.
			if (string.Equals(this.Text, text, StringComparison.Ordinal))
			{
				return;
			}

			DrawingView drawingView = this.GetDrawingView();
			if (drawingView == null)
			{
				return;
			}

			// Text is measured in device pixels, turned into scene units and then scaled back,
			// rounding up so the text is never clipped.
			using (Graphics graphicsObj = Graphics.FromHwnd(drawingView.Handle))
			{
				var textSize = graphicsObj.MeasureString(text, ElementBlock.FontValue);
				var newBounds = drawingView.SceneToDevice.InvertRect(new NRectangleF(0f, 0f, textSize.Width, textSize.Height));
				var newWidth = (float)Math.Ceiling(newBounds.Width * drawingView.ScaleX);
				var newHeight = (float)Math.Ceiling(newBounds.Height * drawingView.ScaleY);
				NRectangleF curBounds = this.Bounds;

				// Right keeps the right edge fixed; Center keeps the centre fixed, e.g. centre
				// 100, width 20 gives X 90.
				switch (this._alignmentValue)
				{
					case HorizontalAlignment.Center:
						newBounds = new NRectangleF(curBounds.X + (curBounds.Width / 2f) - (newWidth / 2f), curBounds.Y, newWidth, newHeight);
						break;
					case HorizontalAlignment.Right:
						newBounds = new NRectangleF(curBounds.Right - newWidth, curBounds.Y, newWidth, newHeight);
						break;
					case HorizontalAlignment.Left:
						newBounds = new NRectangleF(curBounds.X, curBounds.Y, newWidth, newHeight);
						break;
				}

				// The tolerance avoids setting bounds again for float rounding noise.
				if (!newBounds.EqualsWithTolerance(curBounds, 0.001f))
				{
					this.Bounds = newBounds;
				}
			}

			this.Text = text;
		}

		/// <summary>
		/// Получить первый попавшийся View из своего диаграмма.
		/// </summary>
		/// <returns>Или null.</returns>
		private DrawingView GetDrawingView()
		{
			return (DrawingView)this.Drawing?.Views.FirstOrDefault();
		}

		/// <summary>
		/// Overwrite clone.
		/// </summary>
		/// <returns>this.</returns>
		public override object Clone()
		{
			// Returns the same instance, so copies share state with the original.
			return this;
		}
	}
}
