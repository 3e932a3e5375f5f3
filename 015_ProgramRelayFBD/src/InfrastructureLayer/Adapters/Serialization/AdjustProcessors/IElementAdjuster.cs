namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors
{
    /// <summary>
    /// Корректировщик позиции модели элемента на схеме
    /// </summary>
    public interface IElementAdjuster
    {
        /// <summary>
        /// Корректирует позицию модели элемента на схеме
        /// </summary>
        public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY);
    }
}
