/*
 * Lets a diagram text shape be selected like other elements. Its title is a fixed resource, and
 * its properties are the shape's Tag.
 */
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

internal sealed class TextShapeAsSelectableElement : ISelectableElement
{
    private readonly NTextShape _textShape;

    public TextShapeAsSelectableElement(NTextShape textShape)
    {
        _textShape = textShape;
    }

    public string Title => Resources.TextBlock;
    public object GetSelectableElementProperty()
    {
        // Returns null if the shape carries no Tag.
        return _textShape.Tag;
    }
}
