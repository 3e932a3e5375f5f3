/*
 * Draws an input or output terminal element and serializes its settings in a custom binary form.
 * ConcreteBuild yields a rectangle body and a title. It then adds an input pin on the left edge
 * and an output pin on the right edge when the matching type is set, recording a PortConnection in
 * _ports for each pin. The deserialization constructor accepts data with or without size, and with
 * either a Font object or a separate font name and size. GetObjectData writes only the
 * name-and-size form.
 */
using System.Drawing;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Factories.ElementBuilders;

[Serializable]
internal sealed class InputOutputDirector : ElementBaseDirector, ISerializable
{
    private readonly ElementBuilder _elementBuilder;
    private string _fontName;
    private float _fontSize;
    /// <summary>
    /// Set only when deserialized data contains a Font; otherwise it stays null and only _fontName
    /// and _fontSize are used.
    /// </summary>
    [Obsolete]
    private readonly Font _font;

    /// <summary>
    /// A null type means the element has no pin on that side.
    /// </summary>
    private readonly VariableType? _typeInput;
    private readonly VariableType? _typeOutput;
    private readonly float _width;
    private readonly float _height;

    internal InputOutputDirector(
        ElementBuilder elementBuilder,
        string fontName,
        float fontSize,
        VariableType? typeInput = null,
        VariableType? typeOutput = null,
        float mainShapeWidth = 10,
        float height = 10)
    {
        _elementBuilder = elementBuilder;
        _fontName = fontName;
        _fontSize = fontSize;
        _typeInput = typeInput;
        _typeOutput = typeOutput;
        _width = mainShapeWidth;
        _height = height;
    }

    private InputOutputDirector(SerializationInfo info, StreamingContext sc)
    {
        _elementBuilder = (ElementBuilder)info.GetValue(nameof(_elementBuilder), typeof(ElementBuilder));
        _typeInput = (VariableType?)info.GetValue(nameof(_typeInput), typeof(VariableType?));
        _typeOutput = (VariableType?)info.GetValue(nameof(_typeOutput), typeof(VariableType?));
        // Data without a stored width or height falls back to 10, the same as the constructor
        // defaults.
        try
        {
            _width = info.GetSingle(nameof(_width));
        }
        catch (SerializationException)
        {
            _width = 10f;
        }
        try
        {
            _height = info.GetSingle(nameof(_height));
        }
        catch (SerializationException)
        {
            _height = 10f;
        }
        // When the data holds a Font object, the name and size come from it. If that entry is
        // missing, the separate _fontName and _fontSize entries are read instead, and their
        // absence throws.
        try
        {
            _font = (Font)info.GetValue(nameof(_font), typeof(Font));
            _fontName = _font.Name;
            _fontSize = _font.Size;
        }
        catch (SerializationException)
        {
            _fontName = info.GetString(nameof(_fontName));
            _fontSize = info.GetSingle(nameof(_fontSize));
        }
    }

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        var topLeft = element.TopLeft;
        // The body is a _width × _height rectangle, so a pin at half the height sits at its
        // vertical middle.
        var model = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(topLeft.X, topLeft.Y, _width, _height));
        model.StyleSheetName = element.GetStyleName();
        yield return model;

        yield return _elementBuilder.BuildTitleTextPrimitive(element.Title, new NRectangleF(topLeft.X, topLeft.Y, _width, _height), _fontName, _fontSize);

        if (_typeInput.HasValue)
        {
            // For a 10 by 10 body at (20, 30), the input pin runs from (17.5, 35) to (20, 35),
            // ending on the left edge.
            float portMiddleY = topLeft.Y + _height / 2;
            var linkModel = _elementBuilder.BuildPinLinePrimitive(
                topLeft.X - 2.5f, portMiddleY,
                topLeft.X, portMiddleY,
                $"{Resources.InputName}{0}",
                _typeInput.Value,
                Guid.NewGuid());
            // The id and the pin index are 0 because an element has at most one input. The input
            // uses the line's Start point index, and the output below uses Stop.
            _ports.Add(new PortConnection(
                linkModel.UniqueId,
                linkModel.Name,
                PointIndexMode.Start,
                0,
                PortType.Input,
                new PrimitivePortDataType(_typeInput.Value)) { Id = 0 });
            yield return linkModel;
        }

        if (_typeOutput.HasValue)
        {
            // With the same body, the output pin runs from (30, 35) to (32.5, 35), starting at the
            // right edge.
            float portMiddleY = topLeft.Y + _height / 2;
            var linkModel = _elementBuilder.BuildPinLinePrimitive(
                topLeft.X + _width, portMiddleY,
                topLeft.X + _width + 2.5f, portMiddleY,
                $"{Resources.OutputName}{0}",
                _typeOutput.Value,
                Guid.NewGuid());
            _ports.Add(new PortConnection(
                linkModel.UniqueId,
                linkModel.Name,
                PointIndexMode.Stop,
                0,
                PortType.Output,
                new PrimitivePortDataType(_typeOutput.Value)) { Id = 0 });
            yield return linkModel;
        }
    }

    [Obsolete]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(nameof(_elementBuilder), _elementBuilder);
        info.AddValue(nameof(_typeInput), _typeInput);
        info.AddValue(nameof(_typeOutput), _typeOutput);

        info.AddValue(nameof(_width), _width);
        info.AddValue(nameof(_height), _height);
        info.AddValue(nameof(_fontName), _fontName);
        info.AddValue(nameof(_fontSize), _fontSize);
    }
}
