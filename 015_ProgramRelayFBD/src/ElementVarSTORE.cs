using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Запись в переменную.
    /// </summary>
    [Serializable]
    public class ElementVarSTORE : Element
    {
        public ElementVarSTORE()
        {
        }
    }
}
