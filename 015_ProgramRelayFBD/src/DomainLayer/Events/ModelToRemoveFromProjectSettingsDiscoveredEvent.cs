namespace ProgramRelayFBD.DomainLayer.Events;

using System;

/// <summary>
/// Событие, возникающее, когда обнаружена модель, которую нужно удалить из настроек проекта.
/// </summary>
internal sealed class ModelToRemoveFromProjectSettingsDiscoveredEvent : DomainTemplates.DomainEvent
{
    #region Properties

    /// <summary>
    /// Возвращает тип удаляемой модели.
    /// </summary>
    public Type ModelType
    {
        // Identifies the model type for handlers; the constructor does not check it for null.
        get;
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Создает экземпляр класса.
    /// </summary>
    /// <param name="modelType">Тип удаляемой модели.</param>
    public ModelToRemoveFromProjectSettingsDiscoveredEvent(Type modelType)
    {
        ModelType = modelType;
    }
    #endregion
}
