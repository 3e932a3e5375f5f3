/*
 * A diagram rectangle that shows a variable's raw bytes as text during online debugging.
 * SetNewValue stores the bytes, marks the background modified or unmodified through the background
 * service, and runs the formatter that UpdateFormatValue chose. The formatter hands its text to
 * SetNewText, which resizes the shape and sets the text under a lock. Paint draws the background,
 * the text, an optional icon to the right of the text, and last the border, letting the base paint
 * with the text and fill temporarily cleared. Freezing drops incoming values, and mouse-down is
 * forwarded to a replaceable action service.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Annotations;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public class ShapeValue : NRectangleShape, IOnlineDebugPinShape
    {
        private HorizontalAlignment _alignmentValue = HorizontalAlignment.Right;
        private readonly VariableType _typeValue;
        private readonly ICalculateShapeBoundsService _calculateShapeBoundsByTextService;
        /// <summary>
        /// The last bytes shown. Null means nothing has been shown, so the next SetNewValue leaves
        /// the background alone.
        /// </summary>
        private byte[] _curValue;
        /// <summary>
        /// Stays null for non-Real types whose format is neither Hex nor UInt32, and then no text
        /// is ever produced.
        /// </summary>
        private MethodInvoker _updateValue;
        private Guid _elementId;
        private readonly IValueShapeBackgroundService _backgroundService;
        private IElementMouseActionService _mouseActionService;
        private IImageFactory _imageFactory;
        /// <summary>
        /// While true, SetNewValue discards incoming values.
        /// </summary>
        private bool _isUpdateFrozen;
        /// <summary>
        /// Makes the bounds update and the Text assignment in SetNewText atomic with PaintBorder's
        /// temporary blanking and restoring of Text.
        /// </summary>
        private readonly object _textLock = new object();
        [CanBeNull]
        public IImageFactory ImageFactory
        {
            get
            {
                return _imageFactory;
            }
            set
            {
                _imageFactory = value;
                // Bounds are recomputed from the current text whenever the factory changes. The
                // shape itself is passed in, so the calculation can see the new factory. Empty
                // bounds make this throw.
                UpdateShapeBounds(_calculateShapeBoundsByTextService.CalculateByText(Text, this));
            }
        }

        internal Guid ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        }

        internal String ElementTitle { get; set; }

        internal HorizontalAlignment AlignmentValue
        {
            get { return _alignmentValue; }
            set { _alignmentValue = value; }
        }

        public VariableType TypeValue
        {
            get { return _typeValue; }
        }

        public IElementMouseActionService MouseActionService
        {
            get { return _mouseActionService; }
            // The constructor sets EmptyMouseActionService.Instance and null is refused here, so
            // the service is never null.
            set { _mouseActionService = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        public ShapeValue(NRectangleF rect, Color textColor, VariableType typeValue, FormatValue formatValue,
            ICalculateShapeBoundsService calculateShapeBoundsByTextService, IValueShapeBackgroundService valueShapeBackgroundService) : base(rect)
        {
            // An empty rectangle is refused, reported as ArgumentNullException.
            if (rect.IsEmpty)
            {
                throw new ArgumentNullException(nameof(rect));
            }
            _typeValue = typeValue;
            _calculateShapeBoundsByTextService = calculateShapeBoundsByTextService ?? throw new ArgumentNullException(nameof(calculateShapeBoundsByTextService));
            _backgroundService = valueShapeBackgroundService ?? throw new ArgumentNullException(nameof(valueShapeBackgroundService));
            _mouseActionService = EmptyMouseActionService.Instance;
            
            // Задаем стили элемента.
            // Указываем шрифт.
            Style = new NStyle
            {
                TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), textColor)
                {
                    StringFormatStyle =
                    {
                        HorzAlign = HorzAlign.Center,
                        VertAlign = VertAlign.Bottom
                    }
                },
                StrokeStyle = NativeMethods.StrokeEmpty
            };

            // Скрываем дефолтные дескрипторы выделенного элемента.
            Protection = new NAbilities(AbilitiesMask.SelectOnly);

            // Chooses the formatter at construction. UpdateFormatValue can switch it later.
            UpdateFormatValue(formatValue);
        }

        public void FreezeChangeValue()
        {
            _isUpdateFrozen = true;
        }

        public void UnfreezeChangeValue()
        {
            _isUpdateFrozen = false;
        }

        internal virtual void UpdateFormatValue(FormatValue formatValue)
        {
            // Real values always show as float, whatever format is requested.
            if (_typeValue == VariableType.Real)
            {
                _updateValue = UpdateValueAsFloat;
                return;
            }

            // Any other format leaves _updateValue as it was: the previous formatter, or null.
            switch (formatValue)
            {
                case FormatValue.Hex:
                    _updateValue = UpdateValueAsHex;
                    break;
                case FormatValue.UInt32:
                    _updateValue = UpdateValueAsUint;
                    break;
            }
        }

        internal virtual void UpdateValue()
        {
            // Nothing is shown before a first value arrives, or without a formatter.
            if (_curValue == null || _updateValue == null)
            {
                return;
            }

            _updateValue();
        }

        private void UpdateValueAsFloat()
        {
            // Reads the first four bytes as a single.
            SetNewText(NativeMethods.FormatFloat(BitConverter.ToSingle(_curValue, 0)));
        }

        private void UpdateValueAsHex()
        {
            // The bytes go through ComplementBytes(4) before being read as a UInt32. X2 gives at
            // least two upper-case hex digits, so 10 shows as 0x0A.
            SetNewText("0x" + BitConverter.ToUInt32(_curValue.ComplementBytes(4).ToArray(), 0).ToString("X2", NumberFormatInfo.CurrentInfo));
        }

        private void UpdateValueAsUint()
        {
            // The same four-byte conversion as the hex form, printed in decimal with the current
            // culture.
            SetNewText(BitConverter.ToUInt32(_curValue.ComplementBytes(4).ToArray(), 0).ToString(NumberFormatInfo.CurrentInfo));
        }

        public virtual void SetNewValue(byte[] value)
        {
            // Проверка add 03.12.2014
            if (value == null)
            {
                // Null is refused; clearing goes through ResetValue instead.
                throw new InvalidOperationException();
            }
            // Values arriving while frozen are lost, not queued. After unfreezing, the shape still
            // shows the old text until a new value comes.
            if (_isUpdateFrozen)
            {
                return;
            }
            // The background is only touched once a previous value exists. An identical value
            // marks it unmodified and skips formatting.
            if (_curValue != null)
            {
                if (_curValue.SequenceEqual(value))
                {
                    _backgroundService.SetShapeBackgroundAsUnmodified(this);
                    return;
                }

                _backgroundService.SetShapeBackgroundAsModified(this);
            }

            // The caller's array is kept by reference, and the next SequenceEqual compares against
            // it.
            _curValue = value;

            UpdateValue();
        }

        public void ResetValue()
        {
            // After a reset, the next SetNewValue acts like a first value and does not change the
            // background.
            Text = String.Empty;
            _curValue = null;
        }

        public void SetBackgroundColor(Color color)
        {
            // Hidden shapes keep their colour.
            if (!Visible)
            {
                return;
            }

            int colorValue = color.ToArgb();

            // Only an existing solid colour fill is recoloured, and the write is skipped when the
            // ARGB value already matches.
            if (!(Style.FillStyle is NColorFillStyle fillStyle) || (fillStyle.Color.ToArgb() == colorValue))
            {
                return;
            }

            fillStyle.Color = color;
        }

        public Rectangle GetBounds()
        {
            return Bounds.ToRectangle();
        }

        /// <summary>
        /// Метод вызывается из потока ШАГа после того, как успешно сконвертирована строка.
        /// </summary>
        internal void SetNewText(String text)
        {
            lock (_textLock)
            {
                // Identical text skips both the bounds calculation and the Text assignment.
                if (string.Equals(Text, text, StringComparison.Ordinal))
                {
                    return;
                }

                // Bounds are fitted to the new text before it is set. If they come back empty,
                // UpdateShapeBounds throws and Text stays unchanged.
                UpdateShapeBounds(_calculateShapeBoundsByTextService.CalculateByText(text, this));
                Text = text;
            }
        }

        public override void Paint(NPaintContext context)
        {
            // The border must come last. PaintBorder runs base.Paint with blank text and a
            // transparent fill, so the text and icon drawn here are not covered.
            NFillStyle fillStyle = PaintBackground(context);
            NTextStyle textStyle = PaintText(context);
            PaintIcon(context, textStyle);
            PaintBorder(context, fillStyle);
        }

        private NFillStyle PaintBackground(NPaintContext context)
        {
            NFillStyle fillStyle = Style.FillStyle;
            context.BackgroundStyleRenderer.PaintBackground(new NBackgroundStyle(){FillStyle = fillStyle}, Bounds);
            return fillStyle;
        }

        private NTextStyle PaintText(NPaintContext context)
        {
            var textStyle = GetTextStyle();
            context.TextRenderer.PaintText(textStyle, Text, Bounds, true, NTextLayoutType.ClipText);
            return textStyle;
        }

        private void PaintIcon(NPaintContext context, NTextStyle textStyle)
        {
            if (_imageFactory != null)
            {
                // The icon takes the space right of the measured text. Bounds 100 wide with text
                // 60 wide give an icon area starting 60 in and 40 wide.
                NSizeF textSize = context.TextRenderer.MeasureText(textStyle, Text, Bounds);
                NRectangleF iconBounds = new NRectangleF(Bounds.X + textSize.Width, Bounds.Y, Bounds.Width - textSize.Width, Bounds.Height);
                Rectangle deviceBounds = context.SceneToDevice.TransformBounds(iconBounds).ToRectangle();
                Graphics deviceGraphics = new NGraphics(context).DeviceGraphics;
                // The bitmap is requested at the icon area's device height and disposed once
                // drawn.
                using (Bitmap iconImage = _imageFactory.CreateImageByHeight(deviceBounds.Height))
                {
                    deviceGraphics.DrawImage(iconImage, iconBounds.ToRectangleF());
                }
            }
        }

        private void PaintBorder(NPaintContext context, NFillStyle fillStyle)
        {
            // Перерисовываем только границы элемента, без заполнения и без текста.
            lock (_textLock)
            {
                // The finally block restores the text and fill even if base.Paint throws. The lock
                // keeps SetNewText from running while Text is blank.
                String oldText = Text;
                try
                {
                    Text = String.Empty;
                    // This replaces the style's fill object; the original is put back in finally.
                    Style.FillStyle = new NColorFillStyle(Color.Transparent);
                    base.Paint(context);
                }
                finally
                {
                    Style.FillStyle = fillStyle;
                    Text = oldText;
                }
            }
        }

        private void UpdateShapeBounds(NRectangleF bounds)
        {
            if (bounds.IsEmpty)
            {
                throw new InvalidOperationException();
            }

            // Bounds within 0.001 of the current ones are not reassigned.
            if (!bounds.EqualsWithTolerance(Bounds, 1E-3f))
            {
                this.Bounds = bounds;
            }
        }

        private NTextStyle GetTextStyle()
        {
            // Without an icon, the shared style is used as is. With one, a left-aligned clone is
            // used so the icon can follow the text, and the stored style stays centred.
            if (_imageFactory == null)
            {
                return Style.TextStyle;
            }

            NTextStyle result = (NTextStyle)Style.TextStyle.Clone();
            result.StringFormatStyle.HorzAlign = HorzAlign.Left;

            return result;
        }

        /// <summary>
        /// Every Clone call hands back this same instance, so any copy shares its value, text and
        /// services.
        /// </summary>
        public override object Clone()
        {
            // Не делать клонирование, т.к. это некорректно скопирует значение.
            return this;
        }

        public override void OnMouseDown(NMouseEventArgs e)
        {
            // Base handling runs first, then the action service.
            base.OnMouseDown(e);

            _mouseActionService.HandleMouseDown(e);
        }
    }
}
