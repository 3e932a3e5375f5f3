/*
 * Diagram tool that places free text comments: CreateElement styles each new text shape and
 * attaches a PropertyCommentShape as its Tag, and ProcessMouseUp unchecks the main form's
 * create-text menu and raises CreatedTextShape. The nested PropertyCommentShape is the object a
 * property grid edits for that shape; its properties keep their own value objects and write
 * through to the parent shape's text style, and OnPropertyChanged redraws the drawing afterward.
 * Background and AlphaBackground share one fill color, each setter combining its value with the
 * other's current value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron;
using Jalmenex.ExternalInterfaces.TypeConverters;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    public sealed class MyCreateTextTool : NCreateTextTool
	{
		#region Events

		/// <summary>
		/// Событие. Созданна текст.
		/// </summary>
		public event EventHandler CreatedTextShape;

        #endregion Events

        #region MethodAPI //

        /// <summary>
        /// Must be overriden to create an element that uses the tool.
        /// </summary>
        /// <param name="preview">Whether to create a preview element, i.e. an element that is shown only when the tool is active and 
        /// is never added to a document</param>
        /// <returns>Returns the created element.</returns>
        protected override INDiagramElement CreateElement(bool preview)
        {
            // Only NTextShape results are styled; any other element, or null, is returned
            // unchanged.
            var element = base.CreateElement(preview) as NTextShape;   
            if (element != null)
            {
                // Runs for preview elements too. The backplane is enabled but filled with
                // Color.Transparent, whose alpha is 0, and the text fill is a solid black
                // NColorFillStyle; the PropertyCommentShape setters cast both fills to
                // NColorFillStyle and rely on this setup.
                element.RouteObstacleType = RouteObstacleType.None;
                element.Text = Properties.Resources.String193;
                element.Style.TextStyle = new NTextStyle
                {
                    BackplaneStyle =
                    {
                        FillStyle = new NColorFillStyle(Color.Transparent),
                        Visible = true,
                        Shape = BackplaneShape.Rectangle,
                    },
                    FillStyle = new NColorFillStyle(Color.Black)
                };
                // Created after the style is set, because its constructor reads the font, colors
                // and alpha from that style.
                var shapeProperty = new PropertyCommentShape(element);

                element.Tag = shapeProperty;
            }           
            return element;
        }



        /// <summary>
        /// Processes a left or right mouse up event.
        /// </summary>
        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            // Other buttons pass straight to the base handler without unchecking the menu or
            // raising the event.
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
            {          
                var mainForm = Program.MainForm;
                mainForm.menuCreateText.SetChecked(false);

                var handler = CreatedTextShape;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            return base.ProcessMouseUp(e);
        }
        #endregion //MethodAPI

        #region ********************** Вложенный класс ********************                         

        /// <summary>
        /// Serializable property set for one comment shape. Each grid-visible property has a
        /// ShouldSerialize method returning false, which tells a PropertyGrid the value never
        /// differs from its default, so none is shown in bold or offered for reset.
        /// </summary>
        [Serializable]
        public class PropertyCommentShape : PropertyBase
		{
			#region Fields

			/// <summary>
			/// Shape whose style the properties read or write; it must be assigned through Parent
			/// before IsBackplane or any setter is used, since the parameterless constructor leaves
			/// it null.
			/// </summary>
			private NTextShape parent;

			private ValuePropertyColor colorBorder;
			private ValuePropertyColor background;
			private ValuePropertyFont fontText;
			private ValuePropertyColor colorText;
			private ValueProperty alphaBackground;

			#endregion Fields

			#region Properties

            /// <summary>
            /// Родительский объект.
            /// </summary>
			[Browsable(false)]
            public NTextShape Parent
            {
                get { return parent; }
                set { parent = value; }
            }


			/// <summary>
			/// Вырванивание текста.
			/// </summary>
			[MyCategory("String183")]
			[MyDisplayName("String184")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			public TextAlignment TextAlign
			{
				// Returns the stored choice, not the shape's current alignment; the setter stores
				// first, then applies it through OnSetTextAlign.
				get	{ return textAlign; }
				set	
				{
					textAlign = value;
					OnSetTextAlign(value);
				}				
			}

			private bool ShouldSerializeTextAlign()
			{
				return false;
			}
			
			
			/// <summary>
			/// Граница. (Backplane)
			/// </summary>
			[MyCategory("String185")]
			[MyDisplayName("String186")]			
			[TypeConverter(typeof(BooleanTypeConverter))]
			public bool IsBackplane
			{
				// No backing field: reads and writes the parent's backplane visibility directly.
				get	{ return parent.Style.TextStyle.BackplaneStyle.Visible; }
				set	
				{
					parent.Style.TextStyle.BackplaneStyle.Visible = value;
				}				
			}

			private bool ShouldSerializeIsBackplane()
			{
				return false;
			}
			
			/// <summary>
			/// Цвет бордюра
			/// </summary>
			[MyCategory("String185")]
			[MyDisplayName("String187")]
			[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
			public ValuePropertyColor ColorBorder
			{
				get	{ return colorBorder; }
				set	
				{
					colorBorder = value;
					// The stored object's Value must be a Color or the cast throws; only the inner
					// border color of the standard frame changes.
					parent.Style.TextStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor = (Color)value.Value;
				}				
			}

			private bool ShouldSerializeColorBorder()
			{
				return false;
			}

			/// <summary>
			/// Цвет фона
			/// </summary>
			[MyCategory("String185")]
			[MyDisplayName("String188")]
			[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
			public ValuePropertyColor Background
			{
				get	{ return background; }
				set	
				{
					// Keeps the alpha from AlphaBackground: e.g. alpha 128 and a red value give
					// ARGB (128, 255, 0, 0). Requires the backplane fill to be an NColorFillStyle.
					background = value;
					((NColorFillStyle)parent.Style.TextStyle.BackplaneStyle.FillStyle).Color = 
						Color.FromArgb(Convert.ToByte(AlphaBackground.Value), (Color)value.Value);
				}				
			}

			private bool ShouldSerializeBackground()
			{
				return false;
			}

			/// <summary>
			/// Прозрачность фона
			/// </summary>
			[MyCategory("String185")]
			[MyDisplayName("String189")]
			[MyDescription("String190")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValueProperty AlphaBackground
			{
				get	{ return alphaBackground; }
				set	
				{
					// Color.FromArgb keeps only RGB from Background and replaces its alpha;
					// Convert.ToByte throws OverflowException above 255, and the constructor gives
					// this value a 0 to 255 range.
					alphaBackground = value;
                    ((NColorFillStyle)parent.Style.TextStyle.BackplaneStyle.FillStyle).Color =
						Color.FromArgb(Convert.ToByte(value.Value), (Color)Background.Value);
				}		
			}

			private bool ShouldSerializeAlphaBackground()
			{
				return false;
			}


			/// <summary>
			/// Шрифт
			/// </summary>
			[MyCategory("String183")]
			[MyDisplayName("String191")]
			[Editor(typeof(FontEditor), typeof(UITypeEditor))]
			public ValuePropertyFont FontText
			{
				get	{ return fontText; }
				set	
				{
					fontText = value;
					// Name, size and style come from the FontValue; a new NFontStyle replaces the
					// old one rather than being edited.
					var font = (FontValue)value.Value;
					parent.Style.TextStyle.FontStyle = new NFontStyle(font.Name, font.Size, font.Style);
				}				
			}

			private bool ShouldSerializeFontText()
			{
				return false;
			}


			/// <summary>
			/// Цвет текста
			/// </summary>
			[MyCategory("String183")]
			[MyDisplayName("String192")]
			[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
			public ValuePropertyColor ColorText
			{
				get	{ return colorText; }
				set	
				{
					// Changes the color of the text fill, which CreateElement set as an
					// NColorFillStyle.
					colorText = value;
					((NColorFillStyle)parent.Style.TextStyle.FillStyle).Color = (Color)value.Value;
				}			
			}

			private bool ShouldSerializeColorText()
			{
				return false;
			}


			#endregion Properties
           
			#region Construction
		
			/// <summary>
			/// Создает экземпляр класса.
			/// </summary>
			public PropertyCommentShape()
			{
			}

            public PropertyCommentShape(NTextShape parent)
            {
                this.parent = parent;
                // Snapshots the parent's style into value objects; the font always starts as
                // FontStyle.Regular, whatever the parent's style, and alpha gets a 0 to 255 range,
                // e.g. 0 for a shape from CreateElement, whose backplane fill is transparent.
                fontText = new ValuePropertyFont(new FontValue(
                    parent.Style.TextStyle.FontStyle.Name,
                    parent.Style.TextStyle.FontStyle.EmSize.Value,
                    FontStyle.Regular));
                colorBorder = new ValuePropertyColor(parent.Style.TextStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor);
                background = new ValuePropertyColor(((NColorFillStyle)parent.Style.TextStyle.BackplaneStyle.FillStyle).Color);
                colorText = new ValuePropertyColor(((NColorFillStyle)parent.Style.TextStyle.FillStyle).Color);                
                alphaBackground = new ValueProperty(((NColorFillStyle)parent.Style.TextStyle.BackplaneStyle.FillStyle).Color.A, (byte)0, (byte)255);
            }
            #endregion Construction                

            #region Method API //
          
            /// <summary>
            /// Оповещает View объекта об изменении данных.
            /// </summary>
            public override void OnPropertyChanged(IFormView mainForm)
            {
                base.OnPropertyChanged(mainForm);
                // Redraws every view of the drawing that holds the parent so the edited style
                // becomes visible.
                parent.Drawing.RefreshAllViews();
            }

            public override object Clone()
            {
                // After the base copy, textAlign is copied and each value-object field is set to
                // the result of that object's Clone().
                var res = base.Clone() as PropertyCommentShape;
                res.textAlign = textAlign;
                res.colorBorder = colorBorder.Clone() as ValuePropertyColor;
                res.background = background.Clone() as ValuePropertyColor;
                res.fontText = fontText.Clone() as ValuePropertyFont;
                res.colorText = colorText.Clone() as ValuePropertyColor;
                res.alphaBackground = alphaBackground.Clone() as ValueProperty;
                return res;
            }


            #endregion Method API //

            #region Event Handlers

            /// <summary>
            /// Горизонтальное положение текста относительно объекта.
            /// </summary>
            public enum TextAlignment
			{
				/// <summary>
				/// Левее и выше.
				/// </summary>				
				[MyDescription("String178")]
				LeftTop,

				/// <summary>
				/// Левее и ниже.
				/// </summary>
				[MyDescription("String179")]
				LeftBottom,

				/// <summary>
				/// Правее и выше.
				/// </summary>
				[MyDescription("String180")]
				RightTop,

				/// <summary>
				/// Правее и ниже.
				/// </summary>
				[MyDescription("String181")]
				RightBottom,

				/// <summary>
				/// По центру.
				/// </summary>
				[MyDescription("String182")]
				Center
			}

            /// <summary>
            /// Defaults to Center, but the parent's alignment is not touched until TextAlign is
            /// set.
            /// </summary>
            private TextAlignment textAlign = TextAlignment.Center;

			/// <summary>
			/// Событие устаревшее больше не используестя.
			/// </summary>
			[Obsolete("Устаревшее. Больше не используется.")]
			private void AlphaBackground_ValueChanged(object source, EventArgs args)
			{
			}

			/// <summary>
			/// Maps each of the five choices to a horizontal and vertical StringFormatStyle pair;
			/// any other value leaves the alignment unchanged.
			/// </summary>
			private void OnSetTextAlign(TextAlignment align)
			{
				switch(align)
				{
					case TextAlignment.LeftTop:
						parent.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Left;
						parent.Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Top;
						break;					
					case TextAlignment.LeftBottom:
						parent.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Left;
						parent.Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Bottom;
						break;		
					case TextAlignment.RightTop:
						parent.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Right;
						parent.Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Top;
						break;	
					case TextAlignment.RightBottom:
						parent.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Right;
						parent.Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Bottom;
						break;
					case TextAlignment.Center:
						parent.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Center;
						parent.Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Center;
						break;
				}			
			}

            /// <summary>
            /// Called by the serializer after the fields are restored, before the object is used
            /// again.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized(StreamingContext sc)
            {
                // Release event
                alphaBackground.Event.Release();
            }
            #endregion Event Handlers
        }

        #endregion Serializer
    }
}
