using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Блок, который вызывает функцию ST.
    /// </summary>
    [Serializable]
    public abstract class StFunctionElement : ElementBlock
    {
        protected StFunctionElement()
        {
        }
    }
}
