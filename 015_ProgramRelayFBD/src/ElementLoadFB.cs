using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Загрузка значения в функциональный блок.
    /// </summary>
    [Serializable]
    public class ElementLoadFB : Element
    {
        public ElementLoadFB()
        {
        }
    }
}
