namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.InvalidProperties;

/// <summary>
/// Содержит недопустимое значение свойства
/// </summary>
internal abstract class InvalidValuePropertyElement : Element.PropertyElement
{
    /// <summary>
    /// Protected so only the concrete invalid-property holders can be created.
    /// </summary>
    protected InvalidValuePropertyElement()
    {
    }
}
