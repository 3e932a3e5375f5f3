using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Блок, который вызывает функциональный блок ST.
    /// </summary>
    [Serializable]
    public abstract class StFunctionBlockElement : ElementBlock
    {
        protected StFunctionBlockElement()
        {
        }
    }
}
