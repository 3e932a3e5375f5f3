using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

/// <summary>
/// Интерфейс микросервиса, предназначенного для извлечения информации о моделе открытых макросов
/// в виде, подходящем для сохранения и дальнейшего анализа в слое инфраструктуры по автосохранению.
/// </summary>
public interface IModifiedOpenedMacrosStoreModelsProvider
{
    /// <summary>
    /// Возвращает хранилища моделей макросов, для которых есть несохранённые изменения.
    /// </summary>
    public IReadOnlyDictionary<Guid, BaseDocumentStoreModel> GetStoreModels();
}
