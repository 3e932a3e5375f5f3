/*
 * Works out the scene rectangle for a text label. It measures the text in the block font on the
 * view's window and widens it by an image's width when an ImageFactory is set. It then converts
 * pixels to scene units and places the result against the pin shape according to its alignment.
 * The service and reference-provider members do nothing.
 */
using System;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Simulation;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer
{
	public sealed class CalculateShapeBounds : ICalculateShapeBoundsService, INService, INReferenceProvider
	{

		/// <summary>
		/// When set, the image's original width is added to the measured text width; the height
		/// stays the same.
		/// </summary>
		public IImageFactory ImageFactory{ get; set; }

		#region Fields

		/// <summary>
		/// Supplies the window handle for measuring, the scene-to-device transform and the zoom
		/// factors.
		/// </summary>
		private readonly NDrawingView _view;

		#endregion

		#region Properties

		public string Name { get; set; } = "CalculateShapeBounds";

		#endregion

		#region Constructors and Destructors

		public CalculateShapeBounds(NDrawingView view)
		{
			_view = view;
		}

		#endregion

		#region Public Methods and Operators

		public NRectangleF CalculateByText(string text, ShapeValue pinShape)
		{
            // A Graphics is created from the view handle on each call and disposed. Null or empty
            // text is measured as one space, so the height is never zero.
            using (Graphics graphics = Graphics.FromHwnd(_view.Handle))
			{
				using (var font = new Font(ElementBlock.FontName, ElementBlock.FontSize))
				{
					SizeF sizeF = graphics.MeasureString(string.IsNullOrEmpty(text) ? " " : text, font);

                    if (ImageFactory != null)
                    {
                        sizeF = new SizeF(sizeF.Width + ImageFactory.GetOriginalSize().Width, sizeF.Height);
                    }

					// Converted from device pixels to scene units and then scaled back by the view
					// zoom and rounded up. For example, 37.2 × 15.4 pixels at 96 dpi give 10 × 5 mm.
					NRectangleF rect = _view.SceneToDevice.InvertRect(new NRectangleF(0f, 0f, sizeF.Width, sizeF.Height));

                    // Rounded up to a whole scene unit, for example 10.2 becomes 11.
                    var width = (float) Math.Ceiling(rect.Width * _view.ScaleX);
                    var height = (float) Math.Ceiling(rect.Height * _view.ScaleY);

					NRectangleF parentRect = pinShape.Bounds;
					switch (pinShape.AlignmentValue)
					{
						case HorizontalAlignment.Center:
							// A centered label keeps its middle. Other alignments leave the
							// unpositioned rectangle from the conversion.
							rect = new NRectangleF(parentRect.X + (parentRect.Width / 2) - (width / 2), parentRect.Y, width, height);
							break;
						case HorizontalAlignment.Right:
							rect = new NRectangleF(parentRect.Right - width, parentRect.Y, width, height);
							break;
						case HorizontalAlignment.Left:
							rect = new NRectangleF(parentRect.X, parentRect.Y, width, height);
							break;
					}

					return rect;
				}
			}
		}

		#endregion

		#region Implementation of INReferenceProvider

		/// <summary>
		/// Returns null for any requested type.
		/// </summary>
		public object ProvideReference(Type referenceType)
		{
			return null;
		}

		#endregion

		#region Implementation of INService

		public void Start()
		{
		}

		public void Stop()
		{
		}

		/// <summary>
		/// Has no setter, so it always holds the default ServiceStatus value.
		/// </summary>
		public ServiceStatus Status { get; }

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public void Restart()
		{
		}

		#endregion
	}
}
