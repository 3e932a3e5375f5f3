using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Блок, который вызывает функциональный блок ST.
    /// </summary>
    [Serializable]
    public sealed class StFunctionBlockElement : ElementBlock
    {
        public StFunctionBlockElement()
        {
        }
    }
}
