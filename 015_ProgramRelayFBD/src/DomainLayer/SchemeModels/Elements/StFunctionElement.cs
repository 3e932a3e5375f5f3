using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Блок, который вызывает функцию ST.
    /// </summary>
    [Serializable]
    public sealed class StFunctionElement : ElementBlock
    {
        public StFunctionElement()
        {
        }
    }
}
