namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors
{
    /// <summary>
    /// Корректировщик позиции на схеме <see cref="ElementStoreModel"/>
    /// </summary>
    public interface IElementStoreModelAdjuster
    {
        /// <summary>
        /// Корректирует модель позиции элемента на схеме
        /// </summary>
        public ElementStoreModel AdjustElementModelPosition(ElementStoreModel model, float deltaX, float deltaY);
    }
}
