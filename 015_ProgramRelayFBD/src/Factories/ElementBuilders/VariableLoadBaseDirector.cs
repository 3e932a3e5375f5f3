/*
 * Two abstract base directors for variable elements: VariableLoadBaseDirector draws an element
 * with one output pin on the right, and VariableStoreBaseDirector draws one with a single input
 * pin on the left. Each lets a subclass shape the body through BuildMainPrimitive. It then adds
 * the pin line, a PortConnection recorded in _ports, and a title aligned top-left and clipped by
 * EllipsisTextPrimitive. The pin's data type comes from the first PortConnection the element
 * already has, so a rebuilt element keeps its type. With no such port, the type is Unspecified and
 * the port is marked floating.
 */
using System.ComponentModel.Design;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Factories.ElementBuilders;

[Serializable]
internal abstract class VariableLoadBaseDirector : ElementBaseDirector
{
    protected readonly ElementBuilder _elementBuilder;

    protected VariableLoadBaseDirector(ElementBuilder elementBuilder)
    {
        _elementBuilder = elementBuilder;
    }

    /// <summary>
    /// Создать примитив элемента.
    /// </summary>
    /// <param name="location"> Геометрическое местоположение элемента.</param>
    /// <returns> Примитив.</returns>
    protected abstract NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size);

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        var topLeft = element.TopLeft;
        var styleName = element.GetStyleName();
        var mainPrimitive = BuildMainPrimitive(topLeft, element.DesiredSize);
        mainPrimitive.StyleSheetName = styleName;
        yield return mainPrimitive;

        // Only the first existing PortConnection is consulted. On an element with none, the type
        // falls back to Unspecified.
        PortConnection? prevPort = element.Ports.Nodes.OfType<PortConnection>().FirstOrDefault();
        PortDataType portDataType = prevPort?.TypeLine
            ?? new PrimitivePortDataType(VariableType.Unspecified);
        NRectangleF bounds = mainPrimitive.Bounds;
        // The pin is placed from the body's bounds. For bounds 20 wide and 10 high, it runs from
        // (20, 5) to (22.5, 5), at the right edge and the vertical middle.
        var linkModel = _elementBuilder.BuildPinLinePrimitive(
            bounds.Width, bounds.Height / 2,
            bounds.Width + 2.5f, bounds.Height / 2,
            Properties.Resources.OutputName,
            portDataType.DataType,
            Guid.NewGuid());
        // The port is floating exactly when its type is Unspecified, so a port that takes a typed
        // previous port's type is not floating.
        var portConnection = new PortConnection(
            linkModel.UniqueId,
            linkModel.Name,
            PointIndexMode.Stop,
            0,
            PortType.Output,
            portDataType)
        { IsPortFloating = portDataType.DataType == VariableType.Unspecified };
        // The previous port is passed as a delegate, so InitializePort receives the same port that
        // supplied the data type.
        InitializePort(portConnection, () => prevPort);
        _ports.Add(portConnection);
        yield return linkModel;

        // The title area starts at the element's top-left and is 2.5 narrower than the body, so it
        // stops 2.5 short of the body's right edge.
        var title = new EllipsisTextPrimitive(
            element.Title,
            new NRectangleF(topLeft.X, topLeft.Y, bounds.Width - 2.5f, bounds.Height))
        {
            Style = new NStyle
            {
                TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),
                    Color.Black)
                {
                    StringFormatStyle =
                    {
                        HorzAlign = Nevron.HorzAlign.Left,
                        VertAlign = Nevron.VertAlign.Top
                    }
                }
            },
            StyleSheetName = styleName,
            Name = "textTitle"
        };
        yield return title;
    }
}

[Serializable]
internal abstract class VariableStoreBaseDirector : ElementBaseDirector
{
    protected readonly ElementBuilder _elementBuilder;

    protected VariableStoreBaseDirector(ElementBuilder elementBuilder)
    {
        _elementBuilder = elementBuilder;
    }

    /// <summary>
    /// Создать примитив элемента.
    /// </summary>
    /// <param name="location"> Геометрическое местоположение элемента.</param>
    /// <returns> Примитив.</returns>
    protected abstract NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size);

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        var topLeft = element.TopLeft;
        string style = element.GetStyleName();
        var mainPrimitive = BuildMainPrimitive(topLeft, element.DesiredSize);
        mainPrimitive.StyleSheetName = style;
        yield return mainPrimitive;

        // As in the load director, the first existing PortConnection supplies the data type, with
        // Unspecified as the default.
        PortConnection? prevPort = element.Ports.Nodes.OfType<PortConnection>().FirstOrDefault();
        PortDataType portDataType = prevPort?.TypeLine
            ?? new PrimitivePortDataType(VariableType.Unspecified);
        NRectangleF bounds = mainPrimitive.Bounds;
        // For bounds 10 high, the input pin runs from (-2.5, 5) to (0, 5), ending at the body's
        // left edge.
        var linkModel = _elementBuilder.BuildPinLinePrimitive(
            -2.5f, bounds.Height / 2,
            0, bounds.Height / 2,
            Properties.Resources.InputName,
            portDataType.DataType,
            Guid.NewGuid());
        var portConnection = new PortConnection(
            linkModel.UniqueId,
            linkModel.Name,
            PointIndexMode.Start,
            0,
            PortType.Input,
            portDataType)
        { IsPortFloating = portDataType.DataType == VariableType.Unspecified };
        InitializePort(portConnection, () => prevPort);
        _ports.Add(portConnection);
        yield return linkModel;

        // The title starts 2.5 right of the element's left edge and is 2.5 narrower than the body.
        var title = new EllipsisTextPrimitive(element.Title,
            new NRectangleF(topLeft.X + 2.5f, topLeft.Y, bounds.Width - 2.5f, bounds.Height))
        {
            Style = new NStyle
            {
                TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),
                    Color.Black)
                {
                    StringFormatStyle =
                    {
                        HorzAlign = Nevron.HorzAlign.Left,
                        VertAlign = Nevron.VertAlign.Top
                    }
                }
            },
            StyleSheetName = style,
            Name = "textTitle"
        };
        yield return title;
    }
}
