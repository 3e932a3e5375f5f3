using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Запись в переменную.
    /// </summary>
    [Serializable]
    public abstract class ElementVarSTORE : Element
    {
        protected ElementVarSTORE()
        {
        }
    }
}
