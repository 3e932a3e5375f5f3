/*
 * Editing commands of the scheme view: numbering blocks, printing, and arming tools that place
 * text or new elements. Placing tools are found among the controller's tools or inserted at the
 * front once, then enabled on each call. Printing renders the page at 100 % into a bitmap and
 * scales it onto the paper.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.GraphicsCore;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD
{
	public partial class DrawingView
	{
		/// <summary>
		/// Numbers the blocks of each kind 1, 2, 3... in the order of their present numbers.
		/// </summary>
		public void RenumberElements()
		{
			foreach (var group in Document.ActiveLayer.Nodes.OfType<ElementBlock>().GroupBy(item => item.TitleId))
			{
				var number = 1;
				// Ordered and listed before any number changes; for example, blocks of one kind
				// numbered 3, 7 and 10 become 1, 2 and 3.
				foreach (var block in group.OrderBy(item => item.Identificator).ToList())
				{
					block.Renumber(number++);
				}
			}
			Document.IsModified = true;
			Refresh();
		}

		/// <summary>
		/// Prints the page of the scheme, scaled to fit the paper, after the print dialog.
		/// </summary>
		public void Print()
		{
			using (var printDocument = new PrintDocument { DocumentName = Document.Name })
			using (var dialog = new PrintDialog { Document = printDocument, UseEXDialog = true })
			{
				printDocument.PrintPage += (_, e) =>
				{
					using (var image = RenderPage())
					{
						// One factor for both axes keeps the proportions: a 1400 by 1000 image on
						// a 700 by 1000 margin gets 0.5 and is drawn 700 by 500.
						var scale = Math.Min((float)e.MarginBounds.Width / image.Width, (float)e.MarginBounds.Height / image.Height);
						e.Graphics.DrawImage(image, e.MarginBounds.X, e.MarginBounds.Y, image.Width * scale, image.Height * scale);
					}
				};
				// Printing runs inside the using blocks, before the print document that the
				// handler serves is disposed.
				if (dialog.ShowDialog(this) == DialogResult.OK)
					printDocument.Print();
			}
		}

		public void CreateText()
		{
			var tool = Controller.Tools.OfType<MyCreateTextTool>().FirstOrDefault();
			if (tool == null)
			{
				tool = new MyCreateTextTool();
				// Subscribed only when the tool is made; it turns the tool off after one text
				// shape, so each call places one shape.
				tool.CreatedTextShape += (_, _) => tool.Enabled = false;
				Controller.Tools.Insert(0, tool);
			}
			tool.Enabled = true;
		}

		public void CreateVariableOut() => StartPlacing(VariableElementFactory.Instance.CreateWritingElement(EmptyVariableInfo.Instance.NameVariable));

		public void CreateVariableIn() => StartPlacing(VariableElementFactory.Instance.CreateReadingElement(EmptyVariableInfo.Instance.NameVariable));

		public void CreateNetWriting() => StartPlacing(VariableElementFactory.Instance.CreateWritingNetworkElement(EmptyVariableInfo.Instance.NameVariable));

		public void CreateNetReading() => StartPlacing(VariableElementFactory.Instance.CreateReadingNetworkElement(EmptyVariableInfo.Instance.NameVariable));

		public void CreateConstant() => StartPlacing(ElementConstant.Create(0L, VariableType.Integer));

		public void CreateWriteToFB() => StartPlacing(ElementStoreFB.Create(FB.STORE.ToString()));

		public void CreateReadFromFb() => StartPlacing(ElementLoadFB.Create(FB.LOAD.ToString()));

		public void CreateToBit() => StartPlacing(ElementToBit.Create(ElementToBit.TitleToBool));

		public void CreateToInt() => StartPlacing(ElementToInt.Create(FB.TO_INT.ToString()));

		public void CreateToFloat() => StartPlacing(ElementToFloat.Create(FB.TO_FLOAT.ToString()));

		/// <summary>
		/// The next connector drawn on the view closes a feedback loop.
		/// </summary>
		public void CreateFeedBack() => FeedbackTool.Start();

		/// <summary>
		/// The element follows the mouse until a click puts it on the scheme.
		/// </summary>
		private void StartPlacing(Element element)
		{
			var tool = Controller.Tools.OfType<MyCreateVariableTool>().FirstOrDefault();
			if (tool == null)
			{
				tool = new MyCreateVariableTool();
				Controller.Tools.Insert(0, tool);
			}
			tool.Enabled = true;
			// The element is handed to the tool to follow the mouse; the tool stays in the list
			// and is reused by later calls.
			tool.Activate(null, element);
		}

		/// <summary>
		/// The page of the document drawn at 100 %.
		/// </summary>
		private Bitmap RenderPage()
		{
			var scale = new PointF(ScaleX, ScaleY);
			var offset = ScrollOffset;
			// Unit scale and zero scroll make the transforms map the page at its own size; the
			// saved values come back in finally even if painting throws.
			ScaleX = ScaleY = 1;
			ScrollOffset = new NPointF(0, 0);
			try
			{
				var page = SceneToDevice.TransformBounds(Document.Bounds);
				// At least one pixel each way, since a Bitmap cannot have a zero side; the caller
				// owns and disposes the image.
				var image = new Bitmap(Math.Max(1, (int)page.Width), Math.Max(1, (int)page.Height));
				using (var graphics = Graphics.FromImage(image))
				{
					graphics.Clear(Color.White);
					graphics.Transform = DocumentWorldToDevice;
					PaintDocument(graphics);
				}
				return image;
			}
			finally
			{
				ScaleX = scale.X;
				ScaleY = scale.Y;
				ScrollOffset = offset;
			}
		}
	}
}
