using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
/// <summary>
/// Обработчик моделей схемы. Необходим, например, для корректировки положения элементов
/// в документе.
/// </summary>
public interface IDocumentStoreModelProcessor
{
    /// <summary>
    /// Осуществляет необходимую обработку словаря моделей схемы
    /// </summary>
    public void Process(Dictionary<Guid, BaseDocumentStoreModel> models);
}
