/*
 * Switches a scheme element into online-debug interaction and handles clicks on its value shapes.
 * InitializeElement restyles the element and its input and output value shapes. It also makes this
 * service the mouse handler of every input value shape, so later left-clicks on those shapes reach
 * HandleMouseDown. That method finds the clicked value shape and passes it to the handler the
 * resolver picks for it. It then refreshes all views of the document.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Simulation;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class OnlineDebugModeMouseActionService : SchemeEditor.BaseMouseActionService, IElementMouseActionService
    {
        private readonly IShapeValueClickHandlerResolver _shapeValueClickHandlerResolver;

        public OnlineDebugModeMouseActionService(IShapeValueClickHandlerResolver shapeValueClickHandlerResolver)
        {
            _shapeValueClickHandlerResolver = shapeValueClickHandlerResolver ?? throw new ArgumentNullException(nameof(shapeValueClickHandlerResolver));
        }

        public void InitializeElement(Element element)
        {
            var style = CloneElementStyle(element.Style);
            style.InteractivityStyle.Cursor.Type = Nevron.GraphicsCore.CursorType.Default;
            element.Style = style;
            element.MouseActionService = SchemeEditor.EmptyMouseActionService.Instance;

            foreach(var pin in element.InputsValueShapes)
            {
                var pinStyle = CloneElementStyle(pin.Style);
                pinStyle.InteractivityStyle.Cursor.Type = Nevron.GraphicsCore.CursorType.Hand;
                pinStyle.TextStyle.FillStyle = new Nevron.GraphicsCore.NColorFillStyle(Color.Black);
                pin.Style = pinStyle;
                pin.MouseActionService = this;
            }

            // Output value shapes are only recolored; their mouse action service is left as it
            // was.
            foreach(var pin in element.OutputValueShapes)
            {
                var pinStyle = CloneElementStyle(pin.Style);
                pinStyle.TextStyle.FillStyle = new Nevron.GraphicsCore.NColorFillStyle(Color.DimGray);
                pin.Style = pinStyle;
            }
        }

        public void HandleDoubleClick(Element element, Nevron.Diagram.INView drawingView)
        {
        }

        public void HandleMouseDown(Nevron.Diagram.NMouseEventArgs args)
        {
            if(args.Button != MouseButtons.Left)
            {
                return;
            }

            // Walks from the hit node up through its parents; SingleOrDefault yields null when no
            // ShapeValue is found and throws if the chain holds more than one.
            var shape = args.HitNode.GetSelfAndParentNodes()
                .OfType<ShapeValue>()
                .SingleOrDefault();
            if(shape is null)
            {
                return;
            }

            var type = shape.TypeValue;

            var handler = _shapeValueClickHandlerResolver.Resolve(shape);
            handler.Handle(shape, type, args.View);

            // Only a WinForm drawing view triggers the refresh; other view types skip the redraw.
            if(args.View is Nevron.Diagram.WinForm.NDrawingView drawingView)
            {
                drawingView.Document.SmartRefreshAllViews();
            }
        }
    }
}
