using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors
{
    /// <summary>
    /// Фабрика объектов типа <see cref="IElementAdjuster"/>
    /// </summary>
    public interface IElementAdjusterFactory
    {
        /// <summary>
        /// Попытаться получить объект типа <see cref="IElementAdjuster"/>
        /// для выполнения корректировок модели типа <see cref="ElementStoreModel"/> выполняемых
        /// при загрузке схемы
        /// </summary>
        public bool TryGetAdjuster(Type type, out IElementAdjuster adjuster);
    }
}
